using UnityEngine;

/// <summary>
/// The ball tracers on the range; the selected shot's tracer is the highlighted one.
/// </summary>
public class TracerManager : MonoBehaviour
{
    public enum TRACER_AMOUNT { NONE, ONE, ALL }

    private int _selectedShot;
    private TRACER_AMOUNT _amount = TRACER_AMOUNT.ALL;

    public void UpdateSelection(int shotNumber)
    {
        _selectedShot = shotNumber;
    }

    /// <summary>
    /// How many of the shots' tracers are drawn: none, the last one's, or all.
    /// </summary>
    public void ChangeTracerDisplay(TRACER_AMOUNT amount)
    {
        _amount = amount;
    }
}
