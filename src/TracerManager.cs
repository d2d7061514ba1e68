using UnityEngine;

/// <summary>
/// The ball tracers on the range; the selected shot's tracer is the highlighted one.
/// </summary>
public class TracerManager : MonoBehaviour
{
    private int _selectedShot;

    public void UpdateSelection(int shotNumber)
    {
        _selectedShot = shotNumber;
    }
}
