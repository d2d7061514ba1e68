/// <summary>
/// Exists to keep a common extensions instance for GreenTargetFields.
/// </summary>
public static class PracticeAreaFieldExtensions
{
    /// <summary>
    /// Maps enum values offset by 201 to indices; e.g. value 203 gives index 2.
    /// </summary>
    public static int ToIndex(this PracticeAreaFieldType targetGreenField)
    {
        return (int)targetGreenField - (int)PracticeAreaFieldType.Easy1;
    }

    public static PracticeAreaFieldType FromIndexToPracticeAreaField(this int greensFieldIdx)
    {
        return (PracticeAreaFieldType)greensFieldIdx + (int)PracticeAreaFieldType.Easy1;
    }
}
