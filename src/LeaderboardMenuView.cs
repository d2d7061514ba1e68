using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The challenges' leaderboard menu: its buttons (one shows the challenge's leaderboard) and the
/// distance panels with their dials.
/// </summary>
public class LeaderboardMenuView : MonoBehaviour
{
    [SerializeField] private GameObject _buttons;
    [SerializeField] private Button _leaderboardButton;
    [SerializeField] private GameObject _distancePanels;
    [SerializeField] private NumericData _offlineDistance;
    [SerializeField] private NumericData _totalDistance;

    public void Init(ChallengeLeaderboard leaderboard)
    {
        // Clearing the listeners first means calling Init again replaces the earlier leaderboard
        // instead of opening both.
        _leaderboardButton.onClick.RemoveAllListeners();
        _leaderboardButton.onClick.AddListener(() => leaderboard.DisplayScreen(true));
    }

    public bool AreButtonsActive()
    {
        // activeSelf is the object's own flag. It can be true while a parent is inactive.
        return _buttons.activeSelf;
    }

    public bool AreDistancePanelsActive()
    {
        return _distancePanels.activeSelf;
    }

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

    /// <summary>
    /// Returns the serialized references, so callers write straight into the panel.
    /// </summary>
    public NumericData GetOfflineDistanceNumericData()
    {
        return _offlineDistance;
    }

    public NumericData GetTotalDistanceNumericData()
    {
        return _totalDistance;
    }
}
