using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OnPostRender is only sent to scripts on a Camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class WidgetScreenshotUGUI : MonoBehaviour
{
	private bool					_takeScreenshot = false;
	private bool					_screenshotIsReady = false;
	private Camera					_camera;
	private RectTransform			_sourceTransform;
	private Texture2D				_texture;
	private System.Action<Texture2D> _callbackAction;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
	}

    /// <summary>
    /// The texture is handed over one frame after capture, or at the next request if that comes
    /// first. The reference is then dropped, so the callback owns it, and the component disables
    /// itself until the next request.
    /// </summary>
    private void LateUpdate()
    {
	    if (_screenshotIsReady)
        {
			_callbackAction?.Invoke(_texture);
		    _texture = null;
		    _screenshotIsReady = false;
		    _callbackAction = null;
            Resources.UnloadUnusedAssets();
            enabled = false;
        }
    }

    private IEnumerator OnPostRender()
	{
		if (!_takeScreenshot)
		{
			yield break;
		}
		// Waiting for the end of the frame lets ReadPixels copy the finished frame.
		yield return new WaitForEndOfFrame();
		if (_takeScreenshot)
		{
			Vector3 bottomLeft = _sourceTransform.TransformPoint(_sourceTransform.rect.min);
			Vector3 topRight = _sourceTransform.TransformPoint(_sourceTransform.rect.max);

			Vector3 bottomLeftScreenPos = _camera.WorldToScreenPoint(bottomLeft);
			Vector3 topRightScreenPos = _camera.WorldToScreenPoint(topRight);

			// The size comes from the widget's corners in screen space, truncated to whole pixels.
			int width = (int)Mathf.Abs(bottomLeftScreenPos.x - topRightScreenPos.x);
			int height = (int)Mathf.Abs(bottomLeftScreenPos.y - topRightScreenPos.y);
			_texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
			_texture.ReadPixels(new Rect(bottomLeftScreenPos.x, bottomLeftScreenPos.y, width, height), 0, 0);
			_texture.Apply();

			_takeScreenshot = false;
			_screenshotIsReady = true;
		}
	}

	/// <summary>
	/// A second request before capture replaces the target and callback, so only the latest
	/// callback runs.
	/// </summary>
	public void MakeScreenshotOf(RectTransform rTrans, System.Action<Texture2D> callback)
	{
		// A texture captured but not yet handed over goes to the request it was captured for first.
		LateUpdate();
		_sourceTransform = rTrans;
		_callbackAction = callback;
		_takeScreenshot = true;
		enabled = true;
	}
}
