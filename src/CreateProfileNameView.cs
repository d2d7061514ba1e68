/*
 * Asks for a profile nickname after an account has been added with an e-mail-style name. The
 * callback passed to ShowForUser runs whenever the dialog closes, whether by save, cancel or skip.
 * Save stays enabled only while the trimmed text has at least six characters and no "@". A changed
 * name is sent with LoginManager.UpdateNickName. The result arrives through static LoginManager
 * events that are subscribed in Awake and removed in OnDestroy. Success closes the dialog. An
 * error highlights the field and shows the message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateProfileNameView : MonoBehaviour
{
    /// <summary>
    /// For example, "abcde" keeps Save disabled, while " abcdef " trims to six characters and
    /// enables it.
    /// </summary>
    private const int MinimalCharactersCount = 6;
    private const string AtSignError = "MAccounts_ProfileCannotContain";

    [SerializeField]
    private Button _saveButton = null;

    [SerializeField]
    private Button _closeButton = null;

    [SerializeField]
    private Button _cancelButton = null;

    [SerializeField]
    private InputField _profileNameInputField = null;

    [SerializeField]
    private Text _errorText = null;

    [SerializeField]
    private GameObject _waitPanel = null;

    [Header("Error input colors")]
    [SerializeField]
    private ColorBlock _errorInputColors = new ColorBlock();

    private ColorBlock _normalColors;
    private Data.User _user;
    private string _password;
    private Action _onEndCreate;

    private void Awake()
    {
        _saveButton.onClick.AddListener(OnSaveButtonClick);
        _closeButton.onClick.AddListener(() => { EndEditProfileName(); });
        _cancelButton.onClick.AddListener(() => { EndEditProfileName(); });

        _profileNameInputField.onValueChanged.AddListener(OnChangedInputField);

        // These are subscribed for the object's whole lifetime, not per request, so any nickname
        // result LoginManager raises while this object exists reaches these handlers.
        LoginManager.OnErrorUpdateNickName += LoginManager_OnErrorUpdateNickName;
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;

        _normalColors = _profileNameInputField.colors;
    }

    public void ShowForUser(Data.User user, string userName, string password, Action onEndCreate)
    {
        _onEndCreate = onEndCreate;
        // A name without "@", or a missing credential, skips the dialog but still runs the
        // callback through EndEditProfileName.
        if (userName == null || password == null || !userName.Contains("@"))
        {
            EndEditProfileName();
            return;
        }
        _errorText.ResetLocalization();
        _errorText.text = string.Empty;
        _user = user;
        _password = password;
        _profileNameInputField.text = user.NickName;
        // The first check uses the untrimmed nickname length. Later edits are rechecked by
        // OnChangedInputField.
        _saveButton.interactable = user.NickName.Length >= MinimalCharactersCount;
        gameObject.SetActive(true);
        _profileNameInputField.colors = _normalColors;
        _profileNameInputField.Select();
    }

    private void OnChangedInputField(string value)
    {
        _saveButton.interactable = value.Trim().Length >= MinimalCharactersCount;
        // The "@" rule overrides the length rule. For example, "name@abc" is long enough but still
        // disables Save.
        if (value.Contains("@"))
        {
            _errorText.SetLocalizedText(AtSignError);
            _saveButton.interactable = false;
        }
        else
        {
            _errorText.text = string.Empty;
        }
    }

    private void OnSaveButtonClick()
    {
        _errorText.text = string.Empty;
        _profileNameInputField.colors = _normalColors;

        // An unchanged nickname needs no server call and is handled as an immediate success.
        if (_user.NickName == _profileNameInputField.text)
        {
            LoginManager_OnUpdateNickName();
            return;
        }
        _waitPanel.SetActive(true);
        LoginManager.UpdateNickName(_user, _profileNameInputField.text, _password);
    }

    private void LoginManager_OnUpdateNickName()
    {
        _waitPanel.SetActive(false);
        EndEditProfileName();
    }

    private void LoginManager_OnErrorUpdateNickName(string value)
    {
        _waitPanel.SetActive(false);
        _profileNameInputField.colors = _errorInputColors;
        _errorText.text = value;
        _profileNameInputField.Select();
    }

    private void EndEditProfileName()
    {
        // The callback runs before the dialog is deactivated.
        _onEndCreate?.Invoke();
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        LoginManager.OnErrorUpdateNickName -= LoginManager_OnErrorUpdateNickName;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }
}
