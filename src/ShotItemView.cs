using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One column of a single player's results: the shot number (or TOTAL) and its score; the best shot
/// is marked.
/// </summary>
public class ShotItemView : MonoBehaviour
{
    [SerializeField] private Text _shotNumber;
    [SerializeField] private Text _score;
    [SerializeField] private GameObject _rightDivider;
    [SerializeField] private GameObject _bestShotMark;

    /// <summary>
    /// A copy beside this template, shown.
    /// </summary>
    public ShotItemView CloneItself()
    {
        ShotItemView clone = Instantiate(this, transform.parent);
        clone.gameObject.SetActive(true);
        return clone;
    }

    public void SetShotNumber(int number, bool isTotal = false)
    {
        _shotNumber.text = isTotal ? LocalizationManager.GetLocalizedString("Menu_Total") : number.ToString();
    }

    public void SetScore(string score, CGameScoreCard.POINTS_TYPE pointsType, bool isTotal = false)
    {
        _score.text = score;
    }

    public void EnableRightDivider()
    {
        _rightDivider.SetActive(true);
    }

    public void MarkBestShot(bool isBest)
    {
        _bestShotMark.SetActive(isBest);
    }

    public void Reset()
    {
        _score.text = string.Empty;
        _rightDivider.SetActive(false);
        _bestShotMark.SetActive(false);
    }
}
