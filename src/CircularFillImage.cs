/*
 * Animates a radial fill on a UI Image by driving the _FillRadius and _FillColor properties of a
 * material copy owned by this image. Each PlayFillAnimation call stops any running animation and
 * starts a coroutine. The coroutine shows the previous fill colour as the image colour under the
 * new fill, then records the new colour for the next call.
 */
using UnityEngine;
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class CircularFillImage : MonoBehaviour
{
    UnityEngine.UI.Image _image;
    private readonly WaitForEndOfFrame _wait = new WaitForEndOfFrame();
    Material _imageMaterial;
    private Color _lastFillColor = Color.white;

    void Awake()
    {
        _image = GetComponent<UnityEngine.UI.Image>();
        // Instantiate gives this image its own material, so the SetColor and SetFloat calls below
        // leave other images sharing the original untouched.
        var mat = Instantiate(_image.material);
        _imageMaterial = mat;
        _image.material = mat;
        _lastFillColor = _image.color;
    }

    void OnDestroy()
    {
        // The copy made in Awake is this image's own.
        Destroy(_imageMaterial);
    }

    public void PlayFillAnimation(Color fillColor, AnimationCurve curve)
    {
        if (_image == null)
        {
            _image = GetComponent<UnityEngine.UI.Image>();
        }
        if (_imageMaterial == null)
        {
            _imageMaterial = _image.material;
        }
        StopAllCoroutines();
        StartCoroutine(PlayAnimation(fillColor, curve));
    }

    System.Collections.IEnumerator PlayAnimation(Color fillColor, AnimationCurve curve)
    {
        _imageMaterial.SetColor("_FillColor", fillColor);
        _image.color = _lastFillColor;

        float time = 0f;
        float lastKeyframeTime = curve[curve.length - 1].time;
        while (time < lastKeyframeTime)
        {
            float val = curve.Evaluate(time);
            _imageMaterial.SetFloat("_FillRadius", val);
            time += Time.deltaTime;
            yield return _wait;
        }

        _lastFillColor = fillColor;
    }
}
