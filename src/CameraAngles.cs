/// <summary>
/// Selectable camera views, from first-person through ball-following to a 45-degree angle.
/// </summary>
public enum CameraAngles
{
    FirstPerson,
    Dynamic,
    Downrange,
    FollowBall,
    Degree45
}
