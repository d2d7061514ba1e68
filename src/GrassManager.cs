using UnityEngine;

/// <summary>
/// The range's ground: the kind of grass the ball lands and rolls on.
/// </summary>
public class GrassManager : MonoBehaviour
{
    public enum GrassType { GRASS_TYPE_FAIRWAY, GRASS_TYPE_GREEN }

    public static GrassManager instance;

    public GrassType CurrentGrassType { get; set; }

    private void Awake()
    {
        instance = this;
    }
}
