/// <summary>
/// Three field difficulty levels, from Easy to Hard.
/// </summary>
public enum FieldComplexity
{
    Easy,
    Medium,
    Hard
}
