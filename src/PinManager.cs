using UnityEngine;

/// <summary>
/// The target down the range: the pin and flag, the green, the target rings and the yard markers,
/// each shown as the game needs; the toggle shows the yard markers or not.
/// </summary>
public class PinManager : MonoBehaviour
{
    public GameObject pinAndFlag;
    public GameObject theGreen;
    public GameObject targetRings;
    public GameObject yardMarkers;

    public void SetToggleToPin()
    {
        yardMarkers.SetActive(false);
    }

    public void SetToggleToMarkers()
    {
        yardMarkers.SetActive(true);
    }
}
