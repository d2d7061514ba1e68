using System;
using UnityEngine;

/// <summary>
/// The game's display settings, kept in PlayerPrefs; views are told of a change through the
/// callbacks.
/// </summary>
public class GameSettings : MonoBehaviour
{
    private const string SpinAxisKey = "SpinAxisActive";
    private const string DispersionCirclesKey = "DispersionCirclesEnabled";
    private const string DispersionDistanceTotalKey = "DispersionDistanceTotal";

    public Action<bool> OnMainDistanceSettingChanged;
    public Action<bool> OnBallSpinSettingChanged;


    public bool IsSpinAxisActive
    {
        get { return PlayerPrefs.GetInt(SpinAxisKey, 0) == 1; }
    }

    public bool DispersionCirclesEnabled
    {
        get { return PlayerPrefs.GetInt(DispersionCirclesKey, 1) == 1; }
    }

    public bool IsDispersionDistanceTotal
    {
        get { return PlayerPrefs.GetInt(DispersionDistanceTotalKey, 0) == 1; }
    }

    /// <summary>
    /// The golfer's orientation the game modes play with.
    /// </summary>
    public bool IsHandnessLefty { get; private set; }

    public void UpdateHandnessValue(bool isLefty)
    {
        IsHandnessLefty = isLefty;
    }

    /// <summary>
    /// Whether the range shows its centreline.
    /// </summary>
    public bool IsCenterlineEnabled { get; private set; } = true;

    /// <summary>
    /// isSwitchable is whether the settings menu lets the player switch it; that menu is not among
    /// these scripts.
    /// </summary>
    public void EnableCenterline(bool isSwitchable, bool isEnabled)
    {
        IsCenterlineEnabled = isEnabled;
    }

    /// <summary>
    /// The grass the range shows, and whether the simulated ball lands on super-soft ground.
    /// </summary>
    public void SetGroundConditionSuperSoft(bool isSuperSoft, GrassManager.GrassType grassType)
    {
        GrassManager.instance.CurrentGrassType = grassType;
        CSimulationManager.instance.isGroundSuperSoft = isSuperSoft;
    }

    public void SetSpinAxisOption(bool isSpinAxis)
    {
        PlayerPrefs.SetInt(SpinAxisKey, isSpinAxis ? 1 : 0);
        OnBallSpinSettingChanged?.Invoke(isSpinAxis);
    }

}
