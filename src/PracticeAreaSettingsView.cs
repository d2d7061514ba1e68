/*
 * Manages the practice area settings panel: its main menu leads to either the practice-greens or
 * the fairways settings panel. Setup must supply the controller before the panel is used. Hiding
 * the panel reports to the controller so that the HUD button can show an active mode. Going back
 * hides both sub-panels, shuts the controller down and resets the HUD header.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class PracticeAreaSettingsView : MonoBehaviour
{
    private const string PracticeArea = "PracticeGreens_PracticeArea";

    [SerializeField] private GameObject _mainContent;
    [SerializeField] private PracticeGreensSettingsView _pgSettings;
    [SerializeField] private FairwaysSettingsView _fairwaySettings;
    [SerializeField] private Text _header;

    private PracticeAreaHudView _hudView;
    private IPracticeAreaController _controller;

    public bool IsFairwayEnabled
    {
        // False before Setup, so the UI can query it early without a controller.
        get { return _controller != null && _controller.IsFairwaysTurnedOn; }
    }

    public bool IsPracticeGreenEnabled
    {
        get { return _controller != null && _controller.IsPracticeGreensTurnedOn; }
    }

    public void Setup(IPracticeAreaController controller)
    {
        _hudView = CGameManager.instance.UiHolder.PracticeAreaHudView;
        _controller = controller;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
        if (show)
        {
            // The header shows today's date, formatted with the current localization culture.
            _header.SetLocalizedTextFormat("Practice_Practice", DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo));
        }

        if (!show && _controller != null)
        {
            _controller.OnHideSettings();
        }
    }

    public void ShutDownGame()
    {
        // Guarded because BackButtonClick calls the controller without a null check.
        if (_controller != null)
        {
            BackButtonClick();
        }
    }

    public void GreensClick()
    {
        _mainContent.SetActive(false);
        _pgSettings.Show();
    }

    public void FairwaysClick()
    {
        _mainContent.SetActive(false);
        _fairwaySettings.Show();
    }

    public void BackButtonClick()
    {
        _pgSettings.Hide();
        _fairwaySettings.Hide();

        // Shuts the controller down after hiding both panels, then restores the generic header and
        // the main menu.
        _controller.ShutDown();
        _hudView.SetHeader(PracticeArea);
        _mainContent.SetActive(true);
    }
}
