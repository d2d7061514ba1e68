/*
 * Fills one performance-screen row for a randomized-distance target field. It shows the field
 * name, the distance range, the shot, hit and miss counts, accuracy as a percentage and the
 * field's icon. It also clones a template shot row once per shot. DestroyItem removes those clones
 * and then the row itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeGreensPerformanceItemRandom : MonoBehaviour, IPerformaceItem
{
    [SerializeField]
    private Text TargetLabel;
    [SerializeField]
    private Text RandomDistanceLabel;
    [SerializeField]
    private Text ShotsLabel;
    [SerializeField]
    private Text HitsLabel;
    [SerializeField]
    private Text MissesLabel;
    [SerializeField]
    private Text AccuracyLabel;
    [SerializeField]
    private GameObject _shotItemPrefab;
    [SerializeField]
    private GameObject[] PGTargetIcons;

    private readonly List<GameObject> _shotItems = new List<GameObject>();

    public void FillData(PerformanceData perfomanceData)
    {
        TargetLabel.SetLocalizedTextFormat("Practice_Target", LocalizationManager.GetLocalizedString(perfomanceData.FieldType.ToString()));
        // Both ends are converted to display units and rounded. For example, a range shows as "80
        // - 120".
        RandomDistanceLabel.text = string.Format("{0} - {1}", Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MinDistance)), Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.MaxDistance)));

        var fieldType = perfomanceData.FieldType;
        SetCorrectImage(fieldType, perfomanceData.GameType);

        ShotsLabel.text = string.Format("{0}", perfomanceData.Shots.Count);
        HitsLabel.text = string.Format("{0}", perfomanceData.Hits);
        MissesLabel.text = string.Format("{0}", perfomanceData.Misses);
        // Accuracy is a fraction. For example, 0.756 is shown as 76.
        AccuracyLabel.text = string.Format("{0}", Mathf.RoundToInt(perfomanceData.Accuracy * 100)); 

        for (var i = 0; i < perfomanceData.Shots.Count; i++)
        {
            // The template is cloned under its own parent and activated after it is filled, so the
            // template itself stays as it was.
            var go = Instantiate(_shotItemPrefab, _shotItemPrefab.transform.parent);

            var shotItem = go.GetComponent<PracticeGreensPerformanceShotItem>();
            shotItem.ShotNumber.text = (i + 1).ToString();
            shotItem.ClubName.text = Club.GetLocalizedClubName(perfomanceData.Shots[i].ClubName);
            shotItem.Distance.text = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(perfomanceData.Shots[i].TargetDistance)).ToString();
            // Any non-zero ChallengeScoreDetail shows as a hit.
            shotItem.HitMiss.SetLocalizedText(perfomanceData.Shots[i].ChallengeScoreDetail != 0 ? "PracticeGreens_Hit" : "PracticeGreens_Miss");

            go.SetActive(true);

            _shotItems.Add(go);
        }
    }

    private void SetCorrectImage(PracticeAreaFieldType fieldType, PracticeAreaGameType gameType)
    {
        int indexOfField = fieldType.ToIndex();
        // Throws when the field's index has no matching icon. Only the matching icon is activated.
        if (indexOfField > PGTargetIcons.Length - 1)
        {
            throw new System.Exception("Index of field is higher than count in field images");
        }

        PGTargetIcons[indexOfField].SetActive(true);
    }
    
    public void DestroyItem()
    {
        // Clones are destroyed separately because they live under the template's parent, not under
        // this object.
        foreach (var shotItem in _shotItems)
        {
            Destroy(shotItem);
        }

        Destroy(gameObject);
    }
}
