/*
 * Recolors a Slider's parts as an on/off switch. A value of 1 or more counts as on. The two
 * element groups swap between the enabled and disabled colors, and an optional background switches
 * between the on and off colors.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderElementsColorChanger : MonoBehaviour
{
    [Header("Enable/Disable")]
    [SerializeField]
    private Graphic[] _disabledElements;
    [SerializeField]
    private Graphic[] _enabledElements;
    [SerializeField]
    private Color _enabledColor;
    [SerializeField]
    private Color _disabledColor;

    [SerializeField]
    private Graphic _background;
    [SerializeField]
    private Color32 _onColor = new Color32(123, 193, 68, 255);
    [SerializeField]
    private Color32 _offColor = new Color32(174, 52, 0, 255);

    private Slider _slider;

    private void Awake()
    {
        _slider = GetComponent<Slider>();
        _slider.onValueChanged.AddListener(OnSliderValueChanged);
        // Applied once at startup, so the colors match the slider's initial value before any
        // change event.
        OnSliderValueChanged(_slider.value);
    }

    private void OnSliderValueChanged(float val)
    {
        // Only a value of 1 or more is on. A value of 0.99 still counts as off.
        var isActive = val >= 1f;
        foreach (Graphic element in _disabledElements)
        {
            // Inverse of the next loop. When off, these elements get the enabled color and the
            // other group gets the disabled color.
            element.color = !isActive ? _enabledColor : _disabledColor;
        }

        foreach (Graphic element in _enabledElements)
        {
            element.color = !isActive ? _disabledColor : _enabledColor;
        }

        // The background is optional. When it is unset, only the two groups are recolored.
        if (_background != null)
        {
            _background.color = !isActive ? _offColor : _onColor;
        }
    }
}
