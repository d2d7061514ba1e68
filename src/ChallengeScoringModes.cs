/// <summary>
/// Challenge scoring choice, top score or cumulative, plus one stored top-score record.
/// </summary>
public enum ChallengeScoringModes
{
    TopScore,
    Cumulative
}

public struct ChallengeTopScore
{
    public float Score;
    public string Date;
    public float DistanceToPin;
}
