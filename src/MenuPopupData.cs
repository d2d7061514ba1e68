using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message popup: a header, a text and up to Buttons.Length buttons (each labelled by its
/// child Text), which appear after a delay; an auto-hiding popup closes by itself after AutoHideSeconds.
/// </summary>
[Serializable]
public class MenuPopupData
{
    public class MenuPopupButton
    {
        public string ButtonHeader;
        public Action ButtonHandler;
    }

    public class MenuPopupParams
    {
        public string Header;
        public string Content;
        public float ShowButtonsDelay;
        public bool AutoHide;
        public List<MenuPopupButton> Buttons;
    }

    private const float AutoHideSeconds = 5f;

    public GameObject Root;
    public Text Header;
    public Text Content;
    public Button[] Buttons;

    private MenuPopupParams _shown;
    private float _shownAt;

    /// <summary>
    /// A popup with one OK button that closes it.
    /// </summary>
    public void Show(string header, string content, float showButtonsDelay, bool autoHide)
    {
        Show(new MenuPopupParams
        {
            Header = header, Content = content, ShowButtonsDelay = showButtonsDelay, AutoHide = autoHide,
            Buttons = new List<MenuPopupButton> { new MenuPopupButton { ButtonHeader = "OK", ButtonHandler = HidePopup } }
        });
    }

    public void Show(MenuPopupParams popupParams)
    {
        _shown = popupParams;
        // Time.time stands still while Time.timeScale is 0, so the button delay and auto-hide wait
        // as well.
        _shownAt = Time.time;
        Header.text = popupParams.Header;
        Content.text = popupParams.Content;
        for (int i = 0; i < Buttons.Length; i++)
        {
            // Every button is cleared and hidden first, so slots past the new count show nothing
            // and keep no handler from an earlier popup.
            Buttons[i].onClick.RemoveAllListeners();
            Buttons[i].gameObject.SetActive(false);
            // popupParams.Buttons must not be null. An empty list shows no buttons, and entries
            // beyond Buttons.Length are ignored.
            if (i < popupParams.Buttons.Count)
            {
                // A local inside the loop body, so each listener calls its own handler rather than
                // the last one.
                MenuPopupButton button = popupParams.Buttons[i];
                Text label = Buttons[i].GetComponentInChildren<Text>(true);
                if (label != null)
                    label.text = button.ButtonHeader;
                Buttons[i].onClick.AddListener(() => button.ButtonHandler?.Invoke());
            }
        }
        Root.SetActive(true);
        // Running Update at once lets a zero delay show the buttons in the same frame.
        Update();
    }

    public void HidePopup()
    {
        _shown = null;
        Root.SetActive(false);
    }

    /// <summary>
    /// Not a MonoBehaviour, so its owner must call Update every frame for the delay and auto-hide
    /// to work.
    /// </summary>
    public void Update()
    {
        if (_shown == null)
            return;
        float shownFor = Time.time - _shownAt;
        // Auto-hide runs before the buttons are checked. A delay of 6 seconds with AutoHide closes
        // the popup at 5 seconds, before any button appears.
        if (_shown.AutoHide && shownFor >= AutoHideSeconds)
        {
            HidePopup();
            return;
        }
        for (int i = 0; i < Buttons.Length && i < _shown.Buttons.Count; i++)
            Buttons[i].gameObject.SetActive(shownFor >= _shown.ShowButtonsDelay);
    }
}
