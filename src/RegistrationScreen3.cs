/*
 * Handles the credentials step of registration: profile name, a password entered twice, and a
 * terms toggle. CheckErrors resets every error visual, then flags an unchecked toggle, a trimmed
 * profile name under six characters, and passwords that are empty or don't match, and returns
 * whether any check failed. A value-changed listener registered in Awake watches the profile name
 * for "@", showing a localized warning and disabling Continue while one is present. SetEmailError
 * lets other code flag the profile-name field with its own message, and DisableErrors clears that
 * message along with the other visuals. The listener and SetActiveUIElements both write Continue's
 * interactable state, so whichever runs last wins.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class RegistrationScreen3 : MonoBehaviour
{
    /// <summary>
    /// Localization key for the warning shown while the profile name contains "@".
    /// </summary>
    private const string AtSignError = "MAccounts_ProfileCannotContain";
    public InputField ProfileNameInput;
    public InputField RegistrationPassword;
    public InputField RegistrationPasswordRetype;
    public Toggle TOS;

    #region Not editabe

    [SerializeField] private GameObject _usernameEmailError;
    [SerializeField] private GameObject _passwordError;
    [SerializeField] private GameObject _passwordRetypeError;
    [SerializeField] private GameObject _TOSError;

    [SerializeField] private Text _profileNameErrorText;
    [SerializeField] private Text _profileNameErrorCaption;
    [SerializeField] private Text _passwordErrorText;
    [SerializeField] private Text _passwordErrorCaption;
    [SerializeField] private Text _passwordRetypeErrorText;
    [SerializeField] private Text _passwordRetypeErrorCaption;
    [SerializeField] private Text _errorText;
    [SerializeField] private Button _privacyPolicyButton;
    [SerializeField] private Button _continueBtn;
    [SerializeField] private Button _backBtn;

    #endregion Not editabe

    private void Awake()
    {
        // Registered in Awake so the "@" check is attached before Start and before any user input.
        ProfileNameInput.onValueChanged.AddListener(OnProfileNameValueChanged);
    }

    #region MonoBehaviour functions

    private void Start()
    {
        // Opens the privacy page in the system handler through Application.OpenURL.
        _privacyPolicyButton.onClick.AddListener(() =>
        {
            Application.OpenURL("https://web.vendor.example/legal/privacy");
        });
    }

    #endregion MonoBehaviour functions

    #region Public functions

    public bool CheckErrors()
    {
        DisableErrors();
        bool hasErrors = false;
        if (!TOS.isOn)
        {
            _TOSError.SetActive(true);
            _TOSError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            hasErrors = true;
        }
        // Length is measured after trimming. For example, " abc12 " trims to five characters and
        // is rejected; only the caption turns red, not the error text.
        if (string.IsNullOrWhiteSpace(ProfileNameInput.text.Trim()) || ProfileNameInput.text.Trim().Length < 6)
        {
            _profileNameErrorCaption.color = RegistrationView.ErrorTextColor;
            _usernameEmailError.SetActive(true);
            _usernameEmailError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            hasErrors = true;
        }

        // Compared untrimmed and case-sensitively; any failure flags both password fields
        // together.
        if (string.IsNullOrEmpty(RegistrationPassword.text)
            || string.IsNullOrEmpty(RegistrationPasswordRetype.text)
            || RegistrationPassword.text != RegistrationPasswordRetype.text)
        {
            hasErrors = true;
            _passwordErrorText.color = RegistrationView.ErrorTextColor;
            _passwordErrorCaption.color = RegistrationView.ErrorTextColor;
            _passwordRetypeErrorText.color = RegistrationView.ErrorTextColor;
            _passwordRetypeErrorCaption.color = RegistrationView.ErrorTextColor;
            _passwordError.SetActive(true);
            _passwordError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
            _passwordRetypeError.SetActive(true);
            _passwordRetypeError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
        }
        return hasErrors;
    }

    public void ClearScreen()
    {
        DisableErrors();
        ClearInput();
    }

    public void DisableErrors()
    {
        _usernameEmailError.SetActive(false);
        _passwordError.SetActive(false);
        _passwordRetypeError.SetActive(false);
        _TOSError.SetActive(false);

        _profileNameErrorText.color = RegistrationView.NormalTextColor;
        _profileNameErrorCaption.color = RegistrationView.NormalTextColor;
        _passwordErrorText.color = RegistrationView.NormalTextColor;
        _passwordErrorCaption.color = RegistrationView.NormalTextColor;
        _passwordRetypeErrorText.color = RegistrationView.NormalTextColor;
        _passwordRetypeErrorCaption.color = RegistrationView.NormalTextColor;
        // Also wipes any message from SetEmailError or the "@" warning, even while an "@" is still
        // in the profile name.
        _errorText.text = string.Empty;
    }

    /// <summary>
    /// Shows the same profile-name error visuals that CheckErrors uses, with a message supplied by
    /// the caller in the shared error label.
    /// </summary>
    public void SetEmailError(string errorMessage)
    {
        _profileNameErrorCaption.color = RegistrationView.ErrorTextColor;
        _usernameEmailError.SetActive(true);
        _usernameEmailError.GetComponentsInChildren<Image>().ForEach(i => i.color = RegistrationView.ErrorFillColor);
        _errorText.text = errorMessage;
    }

    public void SetActiveUIElements(bool active)
    {
        _continueBtn.interactable           = active;
        _backBtn.interactable               = active;
        ProfileNameInput.interactable       = active;
        RegistrationPassword.interactable   = active;
        RegistrationPasswordRetype.interactable = active;
        TOS.interactable                    = active;
    }

    #endregion Public functions

    #region Private functions

    private void ClearInput()
    {
        ProfileNameInput.text = RegistrationPassword.text = RegistrationPasswordRetype.text = string.Empty;
        // Unticks the terms toggle, so CheckErrors flags it until it is ticked again.
        TOS.isOn = false;
    }

    private void OnProfileNameValueChanged(string value)
    {
        // Runs on every profile-name change; any "@" triggers the warning.
        var atSignExists = value.Contains("@");
        if (!atSignExists)
        {
            // Reverses SetLocalizedText from the branch below before blanking the label.
            _errorText.ResetLocalization();
            _errorText.text = string.Empty;
            // Re-enables Continue even if SetActiveUIElements(false) disabled it earlier.
            _continueBtn.interactable = true;
            return;
        }

        _errorText.SetLocalizedText(AtSignError);
        _continueBtn.interactable = false;
    }

    #endregion Private functions
}
