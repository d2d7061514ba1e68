/*
 * Shows the long-drive width markup for the chosen difficulty and rescales it whenever the
 * distance units change. A width laid out in yards then covers the same number of metres in metric
 * mode.
 */
using UnityEngine;
using SwingFramework.Units;

public class LongDriveMarkupView : MonoBehaviour
{
    private const string PrefabPath = "LongDrive/LongDriveMarkups";

    [SerializeField]
    private GameObject _50yardsMarkup;

    [SerializeField]
    private GameObject _75yardsMarkup;

    [SerializeField]
    private GameObject _100yardsMarkup;

    private const float _originZOffset = 200f;

    public static LongDriveMarkupView Create()
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(PrefabPath));
        return go.GetComponent<LongDriveMarkupView>();
    }

    private void Awake()
    {
        UnitsConverter.Instance.OnUnitsChanged += OnUnitsChanged;
        OnUnitsChanged();
    }

    /// <summary>
    /// Unsubscribing stops the units event from reaching a destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        UnitsConverter.Instance.OnUnitsChanged -= OnUnitsChanged;
    }

    private void OnUnitsChanged()
    {
        // Scaling by 1.09361 yards per metre stretches the yard-sized markup to metres. The origin
        // offset scales with it, so 200 becomes about 218.7 in metric.
        float scaleScalar = UnitsConverter.Instance.IsMetricsEnabled ? 1.09361f : 1.0f; 
        transform.localScale = new Vector3(scaleScalar, scaleScalar, scaleScalar);
        transform.position = new Vector3(transform.position.x, transform.position.y, (_originZOffset * scaleScalar));
    }

    public void SetMarkup(LongDriveGameType.LONGDRIVE_DIFFICULTY difficulty)
    {
        _50yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.HARD);
        _75yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.MEDIUM);
        _100yardsMarkup.SetActive(difficulty == LongDriveGameType.LONGDRIVE_DIFFICULTY.EASY);
    }

    public void DestroyView()
    {
        Destroy(gameObject);
    }
}
