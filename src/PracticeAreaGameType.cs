/// <summary>
/// The practice area's modes; the name is stored in the activity's additional data.
/// </summary>
public enum PracticeAreaGameType
{
    PracticeGreens,
    Fairways
}
