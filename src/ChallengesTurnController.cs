/// <summary>
/// Whose turn it is in a challenge of players × rounds turns (players and rounds numbered from 1).
/// Consecutive order plays each player's rounds in a row; round robin gives every player a shot a
/// round. A player added later plays after the others, from the turn reached (an event's kiosk).
/// </summary>
public class ChallengesTurnController
{
    private readonly TurnOrderTypes _order;
    private int _players;
    private int _turn;

    public ChallengesTurnController(TurnOrderTypes order, int players, int rounds)
    {
        _order = order;
        _players = players;
        RoundsCount = rounds;
    }

    public int RoundsCount { get; }

    public int CurrentPlayer
    {
        get { return PlayerAt(_turn); }
    }

    /// <summary>
    /// The player of the turn before the current one.
    /// </summary>
    public int PrevPlayer
    {
        get { return PlayerAt(_turn - 1); }
    }

    public int CurrentRound
    {
        get { return (_order == TurnOrderTypes.CONSECUTIVE ? _turn % RoundsCount : _turn / _players) + 1; }
    }

    public bool Complete
    {
        get { return _turn >= _players * RoundsCount; }
    }

    public void AddNewPlayer()
    {
        _players++;
    }

    public void NextTurn()
    {
        _turn++;
    }

    public void Reset()
    {
        _turn = 0;
    }

    private int PlayerAt(int turn)
    {
        return (_order == TurnOrderTypes.CONSECUTIVE ? turn / RoundsCount : turn % _players) + 1;
    }
}
