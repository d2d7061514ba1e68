using System.Collections.Generic;

/// <summary>
/// A Skills Assessment game: its targets in order and the shots taken at each.
/// </summary>
public class SAGameData
{
    public List<SkillAssessmentTargetSetup> Targets { get; private set; }
    public List<List<TFlightData>> Shots { get; } = new List<List<TFlightData>>();

    public SAGameData(List<SkillAssessmentTargetSetup> targets)
    {
        UpdateSetup(targets);
    }

    /// <summary>
    /// New targets keep the shots already taken at the same places.
    /// </summary>
    public void UpdateSetup(List<SkillAssessmentTargetSetup> targets)
    {
        Targets = targets;
        while (Shots.Count < targets.Count)
            Shots.Add(new List<TFlightData>());
    }
}
