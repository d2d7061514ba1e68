/*
 * Skills-assessment game contract: exposes game data and target setups, and takes an initial setup
 * with shot limits and handedness, or later updates.
 */
using System.Collections.Generic;

public interface ISkillsAssessmentGameType : IGameImprovementGameType
{
    SAGameData GameData { get; }
    IList<SkillAssessmentTargetSetup> TargetSetups { get; }
    void SetupCompleted(int maxShotsPerTarget, int maxBestShotsSelected, bool isLefty, List<SkillAssessmentTargetSetup> assessmentTargetSetups);
    void SetupUpdated(List<SkillAssessmentTargetSetup> assessmentTargetSetups, bool isLefty);
}
