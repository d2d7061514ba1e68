using UnityEngine;

/// <summary>
/// The green target on the top-down offline panel, placed and sized as on the range: the panel
/// spans FieldSize metres each way, the tee at its lower centre.
/// </summary>
public class OfflinePanelTargetView : MonoBehaviour
{
    private const float FieldSize = 365.75998f;

    [SerializeField] private RectTransform _target;

    public void CreateTarget(PracticeAreaFieldType fieldType, float yardsDistance)
    {
        float size = PracticeGreensController.GetFieldSize(fieldType).x / FieldSize;
        var centre = new Vector2(0.5f, yardsDistance * 0.9144f / FieldSize);
        _target.anchorMin = centre - Vector2.one * size / 2f;
        _target.anchorMax = centre + Vector2.one * size / 2f;
        _target.sizeDelta = Vector2.zero;
        _target.gameObject.SetActive(true);
    }

    public void RemoveTarget()
    {
        _target.gameObject.SetActive(false);
    }
}
