/// <summary>
/// The practice area's nine targets, easy to hard; the values are the practice-area activities'
/// sub-types, and the names are the localization keys and the saved settings' values.
/// </summary>
public enum PracticeAreaFieldType
{
    Easy1 = 201,
    Easy2,
    Easy3,
    Med1,
    Med2,
    Med3,
    Hard1,
    Hard2,
    Hard3
}
