/*
 * Holds the settings for one skills-assessment session: shots per target, best shots selected,
 * handedness, and two lists indexed together, with Distances[i] paired with the club id Clubs[i].
 * GetDefault builds ten targets from 60 to 250, each with the undefined club. Equals compares the
 * numeric and handedness settings, then compares the lists pair by pair. It ignores PresetName, so
 * two presets with different names but the same settings are equal.
 */
using System.Collections.Generic;

[System.Serializable]
public class SkillsAssessmentSetupPreset : ISetupPreset, System.IEquatable<SkillsAssessmentSetupPreset>
{
    public string PresetName { get; set; }
    public int ShotsPerTarget { get; set; }
    public int BestShotsSelected { get; set; }
    public bool IsLefty { get; set; }
    public List<float> Distances { get; set; }
    public List<string> Clubs { get; set; }

    public static SkillsAssessmentSetupPreset GetDefault()
    {
        return new SkillsAssessmentSetupPreset
        {
            PresetName = "DEFAULT",
            ShotsPerTarget = 5,
            BestShotsSelected = 5,
            IsLefty = false,
            Distances = new List<float>() { 60, 70, 80, 90, 100, 120, 140, 160, 180, 250},
            Clubs = new List<string>() { Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId,
                                         Club.UndefinedClubInfo.UniqueId}
        };
    }

    public bool Equals(SkillsAssessmentSetupPreset other)
    {
        // Other must be non-null, and Clubs in both presets must have at least as many entries as
        // Distances, because the loop indexes Clubs by Distances.Count.
        bool result = Distances.Count == other.Distances.Count && ShotsPerTarget == other.ShotsPerTarget
                      && BestShotsSelected == other.BestShotsSelected && IsLefty == other.IsLefty;

        if (!result) { return false; }

        for (int i = 0; i < Distances.Count; i++)
        {
            // Distances are compared with NearEquals rather than ==, while club ids must match
            // exactly; once result is false it stays false for the remaining pairs.
            result = result && Distances[i].NearEquals(other.Distances[i], 4) && Clubs[i] == other.Clubs[i];
        }
        return result;
    }
}
