/*
 * Fills one row of the performance list from a PerformanceData: target name, club, distance, shot
 * counts and accuracy. The target icon is picked from one of two arrays according to the game
 * type, using the field type's index. Fairways rows move the distance header and show an extra
 * icon, and fairways doglegs show a localized "not available" text instead of a distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PracticeAreaPerformanceItemView : MonoBehaviour, IPerformaceItem
{
    [SerializeField] private Text TargetLabel;
    [SerializeField] private Text ClubLabel;
    [SerializeField] private Text DistanceLabel;
    [SerializeField] private Text ShotsLabel;
    [SerializeField] private Text HitsLabel;
    [SerializeField] private Text MissesLabel;
    [SerializeField] private Text AccuracyLabel;
    [SerializeField] private RectTransform _distanceHeaderTransform;
    [SerializeField] private GameObject _dogTargetIcon;

    [SerializeField] private GameObject[] PGTargetIcons;
    [SerializeField] private GameObject[] FairwaysTargetIcons;

    public void FillData(PerformanceData perfomanceData)
    {
        TargetLabel.SetLocalizedTextFormat("Practice_Target", LocalizationManager.GetLocalizedString(perfomanceData.FieldType.ToString()));

        // The club is taken from the first shot, so the data must hold at least one shot.
        ClubLabel.SetLocalizedTextFormat("Practice_Club", Club.GetLocalizedClubName(perfomanceData.Shots[0].ClubName));

        var targetField = perfomanceData.FieldType;

        SetCorrectImage(targetField, perfomanceData.GameType);

        var isFairways = perfomanceData.GameType == PracticeAreaGameType.Fairways;
        // Fairways rows shift the distance header 15 units left to make room for the extra
        // fairways icon.
        _distanceHeaderTransform.anchoredPosition = new Vector2(isFairways ? -15f : 0f, _distanceHeaderTransform.anchoredPosition.y);
        _dogTargetIcon.SetActive(isFairways);

        // If target is DogLeg - do not show distance, as we do not know it
        var isDogLeg = targetField == PracticeAreaFieldType.Easy2 ||
                       targetField == PracticeAreaFieldType.Med2 ||
                       targetField == PracticeAreaFieldType.Hard2;

        if (isFairways && isDogLeg)
        {
            DistanceLabel.SetLocalizedText("Practice_NA");
        }
        else
        {
            // The row shows only the minimum distance, converted to the current units and rounded.
            DistanceLabel.text = string.Format("{0} {1}",
                Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MinDistance)),
                UnitsConverter.CurrentDistanceUnitsShort);
        }

        ShotsLabel.text = string.Format("{0}", perfomanceData.Shots.Count);
        HitsLabel.text = string.Format("{0}", perfomanceData.Hits);
        MissesLabel.text = string.Format("{0}", perfomanceData.Misses);
        AccuracyLabel.text = string.Format("{0}", Mathf.RoundToInt(perfomanceData.Accuracy * 100));

    }

    /// <summary>
    /// Only turns one icon on and turns none off, so each row is expected to be filled once. The
    /// bound check is made against the practice-greens array for both game types.
    /// </summary>
    private void SetCorrectImage(PracticeAreaFieldType fieldType, PracticeAreaGameType gameType)
    {
        var localIndex = fieldType.ToIndex();

        if (localIndex > PGTargetIcons.Length - 1)
        {
            throw new System.Exception("Index of field is higher than count in field images");
        }

        if (gameType == PracticeAreaGameType.PracticeGreens)
        {
            PGTargetIcons[localIndex].SetActive(true);
        }
        else
        {
            FairwaysTargetIcons[localIndex].SetActive(true);
        }
    }

    public void DestroyItem()
    {
        Destroy(gameObject);
    }
}
