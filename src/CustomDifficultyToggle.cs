/*
 * A Unity Toggle that carries an integer difficulty and, from Start onward, re-raises every on or
 * off change as one parameterless event.
 */
using System;
using UnityEngine.UI;

public class CustomDifficultyToggle : Toggle
{
    public int Difficulty;

    public event Action OnToggleValueChangedEvent;

    protected override void Start()
    {
        base.Start();         
        onValueChanged.AddListener(OnToggleValueChanged);            
    }     

    private void OnToggleValueChanged(bool isOn)
    {
        OnToggleValueChangedEvent?.Invoke();         
    }  
}
