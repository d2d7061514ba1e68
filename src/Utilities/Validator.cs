using System.Text.RegularExpressions;

/// <summary>
/// Checks of what a user types (the challenge views call it outside the Utilities namespace).
/// </summary>
public static class Validator
{
    private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

    /// <summary>
    /// One "@" with a name before it and a dotted domain after it, no spaces.
    /// </summary>
    public static bool EmailIsValid(string email)
    {
        return email != null && Email.IsMatch(email.Trim());
    }

    /// <summary>
    /// A name holds something other than spaces.
    /// </summary>
    public static bool IsNameValid(string name)
    {
        return !string.IsNullOrWhiteSpace(name);
    }
}
