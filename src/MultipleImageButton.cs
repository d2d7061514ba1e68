/*
 * A Selectable that acts as a clickable button and also tints a list of extra graphics.
 * DoStateTransition runs the base transition for the target graphic first, then crossfades each
 * graphic in AdditionalGraphics to the state color times the color multiplier. Pointer clicks and
 * submit both raise onClick unless the button is disabled, inactive or not interactable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultipleImageButton : Selectable, IPointerClickHandler, ISubmitHandler
{
	public Graphic[] AdditionalGraphics;
	public UnityEvent onClick;
	private bool _isDisabled;

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		// The base call has already tinted the target graphic. A transition other than ColorTint
		// still throws here after the base has run.
		base.DoStateTransition(state, instant);
		Color tintColor;
		switch (state)
		{
			case SelectionState.Normal:
				tintColor = colors.normalColor;
				break;
			case SelectionState.Highlighted:
				tintColor = colors.highlightedColor;
				break;
			case SelectionState.Pressed:
				tintColor = colors.pressedColor;
				break;
			case SelectionState.Disabled:
				tintColor = colors.disabledColor;
				break;
			default:
				tintColor = Color.black;
				break;
		}
		if (!gameObject.activeInHierarchy)
			return;
		switch (transition)
		{
			case Transition.ColorTint:
				ColorTween(tintColor * colors.colorMultiplier, instant);
				break;
			default:
				throw new System.NotSupportedException();
		}
	}

	private void ColorTween(Color targetColor, bool instant)
	{
		// Without a target graphic, the extra graphics are left untinted.
		if (targetGraphic == null)
			return;

		foreach (Graphic t in AdditionalGraphics)
		{
			t.CrossFadeColor(targetColor, instant ? 0.0f : colors.fadeDuration, true, true);
		}
	}

	public void SetDisabled(bool disabled)
	{
		interactable = !disabled;
		// _isDisabled is kept apart from interactable, so clicks stay blocked even if interactable
		// is turned back on elsewhere.
		_isDisabled = disabled;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (_isDisabled || !IsActive() || !IsInteractable())
			return;
		onClick.Invoke();
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (_isDisabled || !IsActive() || !IsInteractable())
			return;
		onClick.Invoke();
	}
}
