using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One swing length in the swing selection panel.
/// </summary>
public class SwingTypeButton : MonoBehaviour
{
    [SerializeField] private SwingTypes _swingType;
    [SerializeField] private Button _button;

    public Action<SwingTypes> OnClick;

    private void Awake()
    {
        _button.onClick.AddListener(() => OnClick?.Invoke(_swingType));
    }

    public void SetInteractable(bool interactable)
    {
        _button.interactable = interactable;
    }
}
