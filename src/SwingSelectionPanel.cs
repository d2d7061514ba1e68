/*
 * A panel of swing type buttons. A click hides the panel, then passes the type to whatever
 * callback OnSwingSelected holds at that moment.
 */
using System;
using UnityEngine;

public class SwingSelectionPanel: MonoBehaviour
{
    public Action<SwingTypes> OnSwingSelected;

    [SerializeField]
    private SwingTypeButton[] _swingButtons;

    private void Start()
    {
        foreach (var item in _swingButtons)
        {
            item.OnClick = SwingSelected;
        }
    }

    private void SwingSelected(SwingTypes swing)
    {
        gameObject.SetActive(false);
        OnSwingSelected?.Invoke(swing);
    }

    public void BlockSwingButton(SwingTypes swing, bool block)
    {
        // Buttons are indexed by the enum's integer value, so _swingButtons must be ordered to
        // match SwingTypes.
        _swingButtons[(int)swing].SetInteractable(!block);
    }
}
