/*
 * Makes the sibling Toggle non-interactable while it is on, so users cannot click it off. Start
 * applies the starting state once.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleInteractableExtension : MonoBehaviour
{
    private Toggle _toggle;

    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggle);
        OnToggle(_toggle.isOn);
    }

    private void OnToggle(bool isOn)
    {
        _toggle.interactable = !isOn;
    }
}
