using UnityEngine;

/// <summary>
/// The range's weather; the wind directions a setting can choose.
/// </summary>
public class WeatherManager : MonoBehaviour
{
    public enum WindDirection { NONE, RANDOM, NORTH, NORTH_EAST, EAST, SOUTH_EAST, SOUTH, SOUTH_WEST, WEST, NORTH_WEST }
}
