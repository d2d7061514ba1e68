/*
 * Shows a UI arrow whose direction follows the sign of a value, then fades it in. AnimateArrow
 * stores the color, hides the arrow and stops any running fade. It then calls Positive or
 * Negative, which place and orient the arrow and either keep it hidden in the dead zone or start
 * the fade coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArrowAnimation : MonoBehaviour
{
	[SerializeField]
	private Image _arrow;

	[SerializeField]
	private RectTransform _arrowTransform;

	[SerializeField]
	private bool _invertArrow;

	[SerializeField]
	private bool _upDown;

	[SerializeField]
	private float _leftXPos = -15f;

	[SerializeField]
	private float _rightXPos = 15f;

	private const float animationTime = 0.1f;

	private Color _color;

	public Image Arrow => _arrow;

	public void ResetArrow()
	{
		SetArrowAlpha(0f);
	}

	public void AnimateArrow(float value, Color arrowColor, float centerVal = 0f, bool canCenter = false)
	{
		_color = arrowColor;
		// Stopping the previous fade keeps two coroutines from raising alpha at once; a value of
		// exactly zero matches neither branch below, so the arrow stays hidden.
		StopAllCoroutines();
		SetArrowAlpha(0f);
		if ((value < 0f && !_invertArrow) || (value > 0f && _invertArrow))
		{
			Negative(value, centerVal, canCenter);
		}
		if ((value > 0f && !_invertArrow) || (value < 0f && _invertArrow))
		{
			Positive(value, centerVal, canCenter);
		}
	}

	private void SetArrowAlpha(float alpha)
	{
		_arrow.color = new Color(_color.r, _color.g, _color.b, alpha);
	}

	private void Positive(float currentDataAmount, float centeredValue, bool canCenter)
	{
		if (!_upDown)
		{
			_arrowTransform.anchorMin = new Vector2(1f, 0.5f);
			_arrowTransform.anchorMax = new Vector2(1f, 0.5f);
			_arrowTransform.anchoredPosition = new Vector2(_rightXPos, _arrowTransform.anchoredPosition.y);
			_arrowTransform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		}
		else
		{
			_arrowTransform.anchorMin = new Vector2(0f, 0.5f);
			_arrowTransform.anchorMax = new Vector2(0f, 0.5f);
			_arrowTransform.anchoredPosition = new Vector2(_leftXPos, _arrowTransform.anchoredPosition.y);
			_arrowTransform.localScale = new Vector3(1f, 1f, 1f);
		}
		// With canCenter set, values strictly inside (-|centeredValue|, |centeredValue|) keep the
		// arrow hidden; for centeredValue -2, 1.5 stays hidden while 2 animates.
		if (canCenter && currentDataAmount > -Mathf.Abs(centeredValue) && currentDataAmount < Mathf.Abs(centeredValue))
		{
			SetArrowAlpha(0f);
		}
		else
		{
			StartCoroutine(AnimateArrow());
		}
	}

	private void Negative(float currentDataAmount, float centeredValue, bool canCenter)
	{
		if (!_upDown)
		{
			_arrowTransform.anchorMin = new Vector2(0f, 0.5f);
			_arrowTransform.anchorMax = new Vector2(0f, 0.5f);
			_arrowTransform.anchoredPosition = new Vector2(_leftXPos, _arrowTransform.anchoredPosition.y);
			_arrowTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		else
		{
			_arrowTransform.anchorMin = new Vector2(0f, 0.5f);
			_arrowTransform.anchorMax = new Vector2(0f, 0.5f);
			_arrowTransform.anchoredPosition = new Vector2(_leftXPos, _arrowTransform.anchoredPosition.y);
			_arrowTransform.localScale = new Vector3(1f, -1f, 1f);
		}
		if (canCenter && currentDataAmount > -Mathf.Abs(centeredValue) && currentDataAmount < Mathf.Abs(centeredValue))
		{
			SetArrowAlpha(0f);
		}
		else
		{
			StartCoroutine(AnimateArrow());
		}
	}

	private IEnumerator AnimateArrow()
	{
		while (_arrow.color.a < 1f)
		{
			// Alpha rises by about 0.75 per second, so a fade from zero takes roughly 1.33
			// seconds; the call after the loop clamps any overshoot to exactly 1.
			SetArrowAlpha(_arrow.color.a + Time.smoothDeltaTime * 0.75f);
			yield return null;
		}
		SetArrowAlpha(1f);
	}
}
