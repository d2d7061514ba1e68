/*
 * Confirmation dialog for deleting a user. Initialization puts the nickname into the localized
 * question, stores the answer callback and shows the dialog. Close and No answer false, Yes
 * answers true. Every answer invokes the callback first and then hides the dialog through the
 * ShowHideAnimationHelper on the same object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeleteUserView : MonoBehaviour
{
    [SerializeField]
    private Button _closeButton = null;

    [SerializeField]
    private Button _noButton = null;

    [SerializeField]
    private Button _yesButton = null;

    [SerializeField]
    private Text _deleteUserLabel = null;

    private Action<bool> _onAnswer;
    private ShowHideAnimationHelper _showHideAnimationHelper;

    const string _deleteText = "MAccounts_YouSureDelete";

    private void Awake()
    {
        _showHideAnimationHelper = GetComponent<ShowHideAnimationHelper>();
        _closeButton.onClick.AddListener(() => { DoAnswer(false); });
        _noButton.onClick.AddListener(() => { DoAnswer(false); });
        _yesButton.onClick.AddListener(() => { DoAnswer(true); });
    }

    public void Initialization(string nickName, Action<bool> onAnswer)
    {
        // The nickname fills the placeholder in the localized format string.
        _deleteUserLabel.SetLocalizedTextFormat(_deleteText, nickName);
        _onAnswer = onAnswer;
        Show(true);
    }

    private void DoAnswer(bool value)
    {
        // The callback receives the answer before the hide animation starts.
        _onAnswer?.Invoke(value);
        Show(false);
    }

    public void Show(bool value)
    {
        _showHideAnimationHelper?.Show(value);
    }
}
