using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player up, the round and their scores so far, one cell a round.
/// </summary>
public class RoundsAndTurnsView : MonoBehaviour
{
    private const string PrefabPath = "Prefabs/Challenge/RoundsAndTurns";

    [SerializeField] private Text _playerName;
    [SerializeField] private Text _round;
    [SerializeField] private Text[] _scores;

    public static RoundsAndTurnsView Create(int rounds)
    {
        // Needs an object tagged MainCanvas in the scene. Without one, FindGameObjectWithTag
        // returns null and this line throws.
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        RoundsAndTurnsView view = Instantiate(Resources.Load<GameObject>(PrefabPath), canvas).GetComponent<RoundsAndTurnsView>();
        // With 3 rounds and 5 cells, cells 3 and 4 are hidden. More rounds than cells shows every
        // cell.
        for (int i = 0; i < view._scores.Length; i++)
            view._scores[i].gameObject.SetActive(i < rounds);
        return view;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    public void SetRoundsAndScores(string playerName, IList<float> scores, int rounds, CGameScoreCard.POINTS_TYPE pointsType, uint currentRound)
    {
        _playerName.text = playerName;
        // currentRound is shown as given, so the caller decides whether counting starts at 0 or 1.
        _round.text = string.Format("{0} {1}/{2}", LocalizationManager.GetLocalizedString("ChallengesMisc_Round"), currentRound, rounds);
        for (int i = 0; i < _scores.Length; i++)
            _scores[i].text = i < scores.Count ? CGameScoreCard.GetFormattedScoreWithUnits(scores[i], pointsType) : string.Empty;
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour's Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        _playerName.text = _round.text = string.Empty;
        foreach (Text score in _scores)
            score.text = string.Empty;
    }

    public void Destroy()
    {
        // Object.Destroy takes effect at the end of the frame, so the view is still there for the
        // rest of it.
        Destroy(gameObject);
    }
}
