/// <summary>
/// A Skills Assessment target: its distance in yards and the club it is played with.
/// </summary>
public class SkillAssessmentTargetSetup
{
    public float Distance;
    public ClubInfo ClubInfo;

    public SkillAssessmentTargetSetup(float distance, ClubInfo clubInfo)
    {
        Distance = distance;
        ClubInfo = clubInfo;
    }
}
