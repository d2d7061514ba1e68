/// <summary>
/// The grass the range shows: the range's own, or the green a practice or game target is played on.
/// </summary>
public class GrassManager
{
    public enum GrassType { GRASS_TYPE_RANGE, GRASS_TYPE_GREEN }

    public static readonly GrassManager instance = new GrassManager();

    public GrassType CurrentGrassType { get; set; }
}
