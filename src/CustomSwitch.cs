/*
 * A two-state slider switch that reports handedness to the game settings when it is marked as the
 * player switch; a value of 0.5 or below passes true.
 */
using UnityEngine;

public class CustomSwitch : SliderToggle
{
    [SerializeField]
    private bool _isPlayer;

    protected override void Start()
    {
        base.Start();
        onValueChanged.AddListener(OnValueChanged);
        // The direct call pushes the starting value to the settings before any user change.
        OnValueChanged(value);
    }

    private void OnValueChanged(float newVal)
    {
        if (_isPlayer && CGameManager.instance != null)
        {
            CGameManager.instance.UiHolder.GameSettings.UpdateHandnessValue(value <= 0.5f);
        }
    }
}
