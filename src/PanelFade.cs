using UnityEngine;
using System.Collections;

/// <summary>
/// Fades all listed canvas groups together. A completed fade-in tells NumericDisplays to animate.
/// </summary>
public class PanelFade : MonoBehaviour
{
	[SerializeField] private CanvasGroup[] _canvasGroup;

	public float fadeTime = 0.1f;
	private float _currentAlpha = 1;
	private bool _inProgress;
	private bool _isFadeIn;

	/// <summary>
	/// Deactivating the object stops its coroutines, so the flag is cleared here or later fades
	/// would never start. The groups are hidden with the tracked alpha so the two stay equal.
	/// </summary>
	private void OnDisable()
	{
		_currentAlpha = 0;
		foreach (var panelView in _canvasGroup)
		{
			panelView.alpha = _currentAlpha;
		}
		_inProgress = false;
	}

	public void FadeIn()
	{
		if (_inProgress || _currentAlpha.NearEquals(1.0f, 4))
		{
			return;
		}
		if (gameObject.activeInHierarchy)
		{
			_isFadeIn = true;
			StartCoroutine(FadeCoroutine(1));
		}
	}

	public void FadeOut()
	{
		if (_inProgress || _currentAlpha.NearEquals(0, 4))
		{
			return;
		}
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeCoroutine(0));
		}
	}

	private IEnumerator FadeCoroutine(float alpha)
	{
		_inProgress = true;
		while (!_currentAlpha.NearEquals(alpha, 4))
		{
			// The step scales with frame time over fadeTime. Once within NearEquals tolerance the
			// loop ends and alpha is snapped.
			_currentAlpha = Mathf.Lerp(_currentAlpha, alpha, Time.smoothDeltaTime * (2 / fadeTime));
			foreach (var panelView in _canvasGroup)
			{
				panelView.alpha = _currentAlpha;
			}
			yield return null;
		}
		_currentAlpha = alpha;
		foreach (var panelView in _canvasGroup)
		{
			panelView.alpha = _currentAlpha;
		}
		if (_isFadeIn)
		{
			CGameManager.instance.UiHolder.NumericDisplays.AnimateData();
			_isFadeIn = false;
		}
		_inProgress = false;
	}
}
