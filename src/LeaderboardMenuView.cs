using UnityEngine;

/// <summary>
/// The challenges' leaderboard menu: its buttons and the distance panels with their dials.
/// </summary>
public class LeaderboardMenuView : MonoBehaviour
{
    [SerializeField] private GameObject _buttons;
    [SerializeField] private GameObject _distancePanels;
    [SerializeField] private NumericData _offlineDistance;
    [SerializeField] private NumericData _totalDistance;

    public void SetAllActive(bool active)
    {
        SetButtonsActive(active);
        SetDistancePanelsActive(active);
    }

    public void SetButtonsActive(bool active)
    {
        _buttons.SetActive(active);
    }

    public void SetDistancePanelsActive(bool active)
    {
        _distancePanels.SetActive(active);
    }

    public NumericData GetOfflineDistanceNumericData()
    {
        return _offlineDistance;
    }

    public NumericData GetTotalDistanceNumericData()
    {
        return _totalDistance;
    }
}
