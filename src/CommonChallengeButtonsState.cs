/*
 * Drives the shared buttons and caption of a multi-panel challenge setup screen. Start caches the
 * next Button, widens the caption's letter spacing, fills the map of caption keys and shows the
 * first panel's state. SetCaption depends on that map, so it works only after Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CommonChallengeButtonsState : MonoBehaviour
{
    private const int LettersSpacing = 40;

    [SerializeField]
    private GameObject _backBtn;

    [SerializeField]
    private GameObject _exitBtn;

    [SerializeField]
    private GameObject _nextBtn;

    [SerializeField]
    private GameObject _startGameBtn;

    [SerializeField]
    private Text _captionTxt;

    /// <summary>
    /// Maps caption ids 0 to 3 to localization keys; any other id makes SetCaption throw
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<int, string> _captionTextsDictionary;

    private Button _nextButton;

    private void Start()
    {
        _nextButton = _nextBtn.GetComponent<Button>();

        //Увеличиваем интервал между буквами в тексте
        LetterSpacing letterSpacing = _captionTxt.gameObject.AddComponent<LetterSpacing>();
        letterSpacing.spacing = LettersSpacing;

        _captionTextsDictionary = new Dictionary<int, string>
        {
            {0, "ChallengeCTP_ChooseSettings2"},
            {1, "ChallengesMisc_SelectPlayers"},
            {2, "ChallengesMisc_SelectHand"},
            {3, "ChallengeCTP_ChooseSettings2"}
        };

        SetInitialState();
    }

    /// <summary>
    /// Back appears after the first panel, Next only on panels between the first and the last, and
    /// Start Game only on the last. For example, SetState(0, false) leaves only Exit visible.
    /// </summary>
    public void SetState(int currentPanelIterator, bool lastPanel)
    {
        _backBtn.SetActive(currentPanelIterator > 0);
        _exitBtn.SetActive(true);
        _nextBtn.SetActive(!lastPanel && currentPanelIterator > 0);
        _startGameBtn.SetActive(lastPanel);

        // Each state change makes Next clickable again, even if it was disabled on the previous
        // panel.
        EnableNextButton(true);
    }

    public void SetCaption(int captionTextId = 0)
    {
        _captionTxt.SetLocalizedText(_captionTextsDictionary[captionTextId]);
    }

    public void SetInitialState()
    {
        SetState(0, false);
        SetCaption();
    }

    public void EnableNextButton(bool value)
    {
        // The button is cached in Start, so calls made before then have no effect.
        if (_nextButton != null)
        {
            _nextButton.interactable = value;
        }
    }
}
