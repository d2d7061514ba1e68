/*
 * A slider used as a two-state switch, where a tap flips it to the other end. On press it predicts
 * the target: 1 if the value is below 1, otherwise 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderToggle : Slider
{
    private float _predictValue;

    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!IsInteractable())
        {
            return;
        }
        _predictValue = value < 1 ? 1 : 0;
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!IsInteractable())
        {
            return;
        }
        base.OnPointerUp(eventData);
        // On release, the value snaps to the predicted end unless NearEquals with precision 4
        // already matches it. Starting from 0, a drag that stops at 0.3 still ends at 1.
        if (!value.NearEquals(_predictValue, 4))
        {
            value = _predictValue;
        }
    }
}
