using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small board of three rows shown between shots: a single player's best games (date, score),
/// or the leading players (name, score). Column 0 holds the place.
/// </summary>
public class MiniScoreBoardManager : MonoBehaviour
{
    private const string PrefabPath = "Prefabs/Challenge/MiniScoreBoard";
    private const int Columns = 3;

    [SerializeField] private Text _header;
    [SerializeField] private Text[] _cells;

    public static MiniScoreBoardManager Create()
    {
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        return Instantiate(Resources.Load<GameObject>(PrefabPath), canvas).GetComponent<MiniScoreBoardManager>();
    }

    public void SetUp(bool isSinglePlayer)
    {
        _header.SetLocalizedText(isSinglePlayer ? "ChallengesMisc_TopScores" : "ChallengesMisc_Leaders");
        for (int row = 0; row < _cells.Length / Columns; row++)
            UpdateDataRow(row, 0, (row + 1).ToString());
    }

    public void Display(bool display)
    {
        gameObject.SetActive(display);
    }

    public void UpdateDataRow(int row, int column, string text)
    {
        _cells[row * Columns + column].text = text;
    }
}
