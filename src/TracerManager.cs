using UnityEngine;

/// <summary>
/// The ball tracers on the range; the selected shot's tracer is the highlighted one.
/// </summary>
public class TracerManager : MonoBehaviour
{
    public int SelectedShot { get; private set; }

    public void UpdateSelection(int shotNumber)
    {
        SelectedShot = shotNumber;
    }
}
