/*
 * A Button whose color tint goes to a set of graphics instead of the base transition. Unless
 * _graphics is filled in, the first access collects every Graphic under the target graphic's
 * parent. Only ColorTint is handled; any other transition throws NotSupportedException.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiImageButton : Button
{
	public Graphic[] _graphics;

	protected Graphic[] Graphics
	{
		get
		{
			if (_graphics == null || _graphics.Length == 0)
				_graphics = targetGraphic.transform.parent.GetComponentsInChildren<Graphic>();
			return _graphics;
		}
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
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
			// Any other state is tinted black.
			tintColor = Color.black;
			break;
		}
		// While the object is inactive, the state is still computed but nothing is tinted.
		if (!gameObject.activeInHierarchy)
			return;
		switch (transition)
		{
		case Transition.ColorTint:
			ColorTween(tintColor * colors.colorMultiplier, instant);
			return;
		default:
			throw new System.NotSupportedException();
		}
	}

	private void ColorTween(Color targetColor, bool instant)
	{
		if (targetGraphic == null)
			return;

		foreach (Graphic t in Graphics)
		{
			// The fade ignores time scale and includes alpha. Passing instant gives a duration of
			// 0.
			t.CrossFadeColor(targetColor, instant ? 0.0f : colors.fadeDuration, true, true);
		}
	}
}
