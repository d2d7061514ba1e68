/*
 * Animates a fill on an Image through its own copy of the material. A coroutine steps the
 * material's _FillFactor along a curve once per frame. Each new animation starts with the image
 * tinted by the previous fill color. That fill color becomes the new tint only when an animation
 * runs to its end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TwoSidesFillImage : MonoBehaviour
{
    private Image _image;
    private Material _imageMaterial;
    private Color _lastFillColor = Color.white;
    private readonly WaitForEndOfFrame _wait = new WaitForEndOfFrame();

    private void Awake()
    {
        _image = GetComponent<Image>();
        // The copy lets this image's fill change without touching other graphics that share the
        // original material. OnDestroy releases it.
        var mtrlCopy = Instantiate(_image.material);
        _imageMaterial = mtrlCopy;
        _image.material = mtrlCopy;
        _lastFillColor = _image.color;
    }

    private void OnDestroy()
    {
        // The copy made in Awake is this image's own.
        Destroy(_imageMaterial);
    }

    public void Play()
    {
        PlayFillAnimation(Color.blue, AnimationCurve.Linear(0f, 0.5f, 1f, 0f));
    }

    public void PlayFillAnimation(Color fillColor, AnimationCurve curve)
    {
        // These fallbacks cover a call that comes before Awake. _imageMaterial then refers to the
        // image's current material, not a copy made here.
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }
        if (_imageMaterial == null)
        {
            _imageMaterial = _image.material;
        }

        // Restarts cleanly, so two animations never drive the same material. This also stops any
        // other coroutine running on this component.
        StopAllCoroutines();
        StartCoroutine(PlayAnimation(fillColor, curve));
    }

    private IEnumerator PlayAnimation(Color fillColor, AnimationCurve curve)
    {
        _imageMaterial.SetColor("_FillColor", fillColor);
        // Shows the last completed fill color underneath while the new one fills in.
        _image.color = _lastFillColor;
        var time = 0f;
        // The curve needs at least one key. The animation ends at the time of its last key. With
        // Play's curve, that is 1 second, going from 0.5 down to 0.
        var lastKeyframeTime = curve[curve.length - 1].time;
        var stopPlay = false;

        while (!stopPlay)
        {
            // The time is clamped, so the final pass evaluates exactly at the last key rather than
            // past it.
            if (time > lastKeyframeTime)
            {
                time = lastKeyframeTime;
                stopPlay = true;
            }
            float val = curve.Evaluate(time);
            _imageMaterial.SetFloat("_FillFactor", val);
            time += Time.deltaTime;
            yield return _wait;
            // Marked dirty after the frame ends, so the image rebuilds with the new fill value.
            _image.SetMaterialDirty();
        }
        // Reached only when the curve runs to its end. A stopped animation leaves the previous
        // color in place.
        _lastFillColor = fillColor;
    }
}
