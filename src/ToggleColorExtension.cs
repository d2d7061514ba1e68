/*
 * Colors a set of graphics with one color when the sibling Toggle is on and another when it is
 * off. Start applies the current state once and then follows every change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleColorExtension : MonoBehaviour
{
    [SerializeField]
    private Graphic[] _toggleGraphics;
    [SerializeField]
    private Color _onColor;
    [SerializeField]
    private Color _offColor;

    private Toggle _toggle;

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggle);
        OnToggle(_toggle.isOn);
    }

    private void OnToggle(bool isOn)
    {
        foreach (var item in _toggleGraphics)
        {
            item.color = isOn ? _onColor : _offColor;
        }
    }
}
