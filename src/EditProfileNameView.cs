/*
 * Lets the user rename a profile. ShowForUser stores the user, clears the form and shows the
 * current nickname. Each edit of the new-name or password field runs the validation again, and the
 * save button is enabled only when all the rules pass. Saving sends the request to LoginManager
 * behind a wait panel. LoginManager's static success or error event then closes the view or shows
 * the returned message.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EditProfileNameView : MonoBehaviour
{
    private const string NotAllowedOfflineText = "MAccounts_NotAllowedOffline";
    private const string AtSignError = "MAccounts_ProfileCannotContain";
    private const string ProfileNameLess6 = "MAccounts_ProfileNameLess6";
    private const int MinimalCharactersCount = 6;

    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private Button _cancelButton;

    [SerializeField]
    private Button _saveChangesButton;

    [SerializeField]
    private InputField _currentProfileNameInputField;

    [SerializeField]
    private InputField _newProfileNameInputField;

    [SerializeField]
    private InputField _passwordProfileNameInputField;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private GameObject _waitPanel;

    private User _user;

    private void Awake()
    {
        // These static events are added in Awake and removed only in OnDestroy, so the handlers
        // also run while the view is inactive.
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
        LoginManager.OnErrorUpdateNickName += LoginManager_OnErrorUpdateNickName;

        _closeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        _cancelButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        _saveChangesButton.onClick.AddListener(SaveChanges);

        // Both fields share one handler, so editing either field checks all the rules again. The
        // handler ignores its argument and reads both fields directly.
        _newProfileNameInputField.onValueChanged.AddListener(ProfileInputFieldsChanged);
        _passwordProfileNameInputField.onValueChanged.AddListener(ProfileInputFieldsChanged);
    }

    public void ShowForUser(User user)
    {
        // _user must be set before ResetView, because clearing the fields can fire the change
        // handler, and that handler reads _user.NickName.
        _user = user;
        gameObject.SetActive(true);
        _errorText.text = string.Empty;
        ResetView();
        _newProfileNameInputField.Select();
    }

    private void ResetView()
    {
        _errorText.ResetLocalization();
        _newProfileNameInputField.text = string.Empty;
        _passwordProfileNameInputField.text = string.Empty;
        _currentProfileNameInputField.text = _user.NickName;
        _saveChangesButton.interactable = false;
    }

    private void SaveChanges()
    {
        // When offline, only a localized error is shown and the wait panel stays hidden. Otherwise
        // the panel stays up until one of the LoginManager events hides it.
        if (!LoginManager.IsInternetAvailable)
        {
            _errorText.SetLocalizedText(NotAllowedOfflineText);
            return;
        }

        _waitPanel.SetActive(true);
        _errorText.text = string.Empty;
        LoginManager.UpdateNickName(_user, _newProfileNameInputField.text, _passwordProfileNameInputField.text);
    }

    private void ProfileInputFieldsChanged(string value)
    {
        // The blank checks use the untrimmed text, but the length check below trims it. So "ab
        // " passes the blank check, then trims to 2 characters and is rejected.
        _saveChangesButton.interactable = !string.IsNullOrWhiteSpace(_newProfileNameInputField.text)
            && !string.IsNullOrWhiteSpace(_passwordProfileNameInputField.text)
            && _newProfileNameInputField.text != _user.NickName;

        // The at-sign rule runs before the length rule, so "a@b" shows only the at-sign error.
        if (_newProfileNameInputField.text.Contains("@"))
        {
            _saveChangesButton.interactable = false;
            _errorText.SetLocalizedText(AtSignError);
            return;
        }

        if (_newProfileNameInputField.text.Trim().Length < MinimalCharactersCount)
        {
            _saveChangesButton.interactable = false;
            _errorText.SetLocalizedText(ProfileNameLess6);
            return;
        }

        // Reached only when no name rule fails. The error is cleared even if the button stayed
        // disabled because the password is empty or the name is unchanged.
        _errorText.text = string.Empty;
    }

    private void LoginManager_OnUpdateNickName()
    {
        _errorText.text = string.Empty;
        _waitPanel.SetActive(false);
        gameObject.SetActive(false);
    }

    private void LoginManager_OnErrorUpdateNickName(string value)
    {
        // The message from LoginManager is shown as is, not as a localization key. The view stays
        // open with the name field focused for a retry.
        _errorText.text = value;
        _newProfileNameInputField.Select();
        _waitPanel.SetActive(false);
    }

    private void OnDestroy()
    {
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
        LoginManager.OnErrorUpdateNickName -= LoginManager_OnErrorUpdateNickName;
    }
}
