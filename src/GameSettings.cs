using System;
using UnityEngine;

/// <summary>
/// The game's display settings, kept in PlayerPrefs; views are told of a change through the
/// callbacks.
/// </summary>
public class GameSettings : MonoBehaviour
{
    private const string SpinAxisKey = "SpinAxisActive";

    public Action<bool> OnMainDistanceSettingChanged;
    public Action<bool> OnBallSpinSettingChanged;

    public bool IsSpinAxisActive
    {
        get { return PlayerPrefs.GetInt(SpinAxisKey, 0) == 1; }
    }

    public void SetSpinAxisOption(bool isSpinAxis)
    {
        PlayerPrefs.SetInt(SpinAxisKey, isSpinAxis ? 1 : 0);
        OnBallSpinSettingChanged?.Invoke(isSpinAxis);
    }
}
