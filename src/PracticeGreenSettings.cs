/// <summary>
/// Holds a practice green's field type, distance range and randomizer flag, with equality that
/// matches type and flag exactly but compares both distances through NearEquals rather than exact
/// float equality.
/// </summary>
public struct PracticeGreenSettings
{
    public PracticeAreaFieldType FieldType;
    public float MinDistance;
    public float MaxDistance;
    public bool IsRandomizerActive;

    public static bool operator ==( PracticeGreenSettings left, PracticeGreenSettings right )
    {
        return left.FieldType == right.FieldType && left.IsRandomizerActive == right.IsRandomizerActive && left.MinDistance.NearEquals( right.MinDistance, 4 ) && left.MaxDistance.NearEquals( right.MaxDistance, 4 );
    }

    public static bool operator !=( PracticeGreenSettings left, PracticeGreenSettings right )
    {
        // Negating == keeps the two operators from ever disagreeing.
        return !( left == right );
    }
}
