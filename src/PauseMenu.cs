/*
 * Pause menu that locks its history, settings and exit buttons during a shot, and shows or hides
 * itself through an optional animation helper. Exiting to the main menu is passed to the game
 * manager after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour, IShowable
{
    public GameExitPanelView GameExitPanel;

    [SerializeField] Button _historyButton;
    [SerializeField] Button _settingsButton;
    [SerializeField] Button _exitButton;

    public void BlockButtonsDuringShot(bool block)
    {
        _historyButton.interactable = !block;
        _settingsButton.interactable = !block;
        _exitButton.interactable = !block;
    }

    public void LoadMainMenu()
    {
        // Invoked by method name after 0.6 seconds; renaming RequestExitGame silently breaks it.
        Invoke("RequestExitGame", 0.6f);
    }

    private void RequestExitGame()
    {
        CGameManager.instance.RequestExitGame();
    }

    public void Show()
    {
        var animComponent = GetComponent<ShowHideAnimationHelper>();
        if (animComponent == null) { return; }
        animComponent.Show();
    }

    public void Hide()
    {
        var animComponent = GetComponent<ShowHideAnimationHelper>();
        if (animComponent == null) { return; }
        animComponent.Show(false);
    }
}
