/*
 * Mirrors a Toggle's state onto extra checkmark graphics by showing them fully when the toggle is
 * on and hiding them when it is off. This runs once at Awake and again on each change.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleExtension : MonoBehaviour
{
    [SerializeField]
    private Graphic[] _additionalCheckmarks;

    private Toggle _toggle;

    private void Awake()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggled);
        OnToggled(_toggle.isOn);
    }

    private void OnToggled(bool isOn)
    {
        foreach (Graphic graphic in _additionalCheckmarks)
        {
            // White with alpha 1 or 0. This replaces any tint the graphics had in the Inspector.
            graphic.color = new Color(1, 1, 1, isOn ? 1 : 0);
        }
    }
}
