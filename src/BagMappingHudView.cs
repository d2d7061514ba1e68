/*
 * Backs the bag-mapping HUD. Setup must come first, since it stores the controller and the
 * Animator that ShowLite plays in its short state, and the settings click goes back to the
 * controller.
 */
using UnityEngine;

public class BagMappingHudView : MonoBehaviour
{
    [SerializeField]
    private MultipleImageButton _settingsButton;

    private IBagMappingGameType _controller;

    private Animator _animator;
    private string ShortViewState = "BMShortView";

    public void Setup(IBagMappingGameType controller)
    {
        _controller = controller;
        _animator = GetComponent<Animator>();
    }

    public void ShowLite()
    {
        _animator.Play(ShortViewState);
    }

    public void BlockSettingsButton(bool block)
    {
        _settingsButton.SetDisabled(block);
    }

    public void SetupClicked()
    {
        _controller.ShowSettings();
    }
}
