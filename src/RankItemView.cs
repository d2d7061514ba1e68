using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard: rank, player or date, pin distance, distance or points; the current
/// player's best is highlighted. A header row names the columns.
/// </summary>
public class RankItemView : MonoBehaviour
{
    [SerializeField] private Text _rank;
    [SerializeField] private Text _playerName;
    [SerializeField] private Text _date;
    [SerializeField] private Text _distance;
    [SerializeField] private Text _pinDistance;
    [SerializeField] private Text _points;
    [SerializeField] private GameObject _highlight;

    /// <summary>
    /// A copy beside this template, shown.
    /// </summary>
    public RankItemView CloneItself()
    {
        RankItemView clone = Instantiate(this, transform.parent);
        clone.gameObject.SetActive(true);
        return clone;
    }

    /// <summary>
    /// A header row names the columns: the player (or the date for a single player) and the score.
    /// </summary>
    public void Init(bool isHeader, CGameScoreCard scoreCard, GAME_TYPE gameType)
    {
        if (!isHeader)
            return;
        _rank.SetLocalizedText("ChallengesMisc_Rank");
        _playerName.SetLocalizedText(gameType == GAME_TYPE.SINGLE_PLAYER ? "ChallengesMisc_Date" : "ChallengesMisc_PlayerName");
        _pinDistance.SetLocalizedText(scoreCard.pointsType == CGameScoreCard.POINTS_TYPE.POINTS ? "ChallengesMisc_Points"
            : scoreCard.pointsType == CGameScoreCard.POINTS_TYPE.INCHES ? "ChallengesMisc_PinDistance" : "ChallengesMisc_Distance");
    }

    public void SetRank(int rank)
    {
        _rank.text = rank.ToString();
    }

    /// <summary>
    /// A rank given as a string key (a tie, "T1").
    /// </summary>
    public void SetRank(string rankKey)
    {
        _rank.SetLocalizedText(rankKey);
    }

    public void SetPlayerName(string playerName)
    {
        _playerName.text = playerName;
    }

    public void SetDate(string date)
    {
        _date.text = date;
    }

    public void SetDistance(string distance)
    {
        _distance.text = distance;
    }

    public void SetPinDistance(string pinDistance)
    {
        _pinDistance.text = pinDistance;
    }

    public void SetPoints(string points)
    {
        _points.text = points;
    }

    public void HighlightAsBest(bool isBest)
    {
        _highlight.SetActive(isBest);
    }

    /// <summary>
    /// Clears the row but its rank.
    /// </summary>
    public void Reset()
    {
        _playerName.text = _date.text = _distance.text = _pinDistance.text = _points.text = string.Empty;
        _highlight.SetActive(false);
    }
}
