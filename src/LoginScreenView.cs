/*
 * Drives the login panel: Submit trims the entered credentials, checks them locally and hands them
 * to LoginManager.AuthenticateUser, while LoginManager's static events decide what the panel
 * shows. OnStartAuthProcess slides the panel away and shows the loading screen. OnUserLogInFail
 * brings the panel back with a localized error. UserLogInComplete hides the panel and passes the
 * stored username and password to the profile-name view. Handlers are added in Awake and removed
 * in OnDestroy, so the static events stop calling a destroyed panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Net.Mail;
using Network;

/// <summary>
/// This class manages the Login Panel, input data and handle a login process
/// </summary>
public class LoginScreenView : MonoBehaviour
{
    // Error codes for localization
    const string sError_NoNetwork = "Username and password cannot be verified.\nPlease check your network and try again.";
    const string sError_BlankData = "CreateAccount_UsernameEmpty"; // "Both User Name and Password must be entered."
    const string sError_CredentialsFailed = "CreateAccount_UsernameInvalid"; // "Username or Password was not authenticated."
    const string sError_UserNotInDB = "CreateAccount_UsernameNotMatch"; // "Account Username does not Match current Machine Username."
    const string sError_UsernameMustBeEmail = "Login_Username_Must_Be_Email"; // "Your username in this app has been updated to match your e-mail address\nand will be used for all future logins."
    const string sError_AutoLoginNotSupported = "Network not found.  Auto Login requires an internet connection to work.\n Either verify you have a valid internet connection or provide your password for Offline Login.";
    const string sError_GUIDEmpty = "Unknown Error, Data returned NULL";
    const string sError_LoginError = "Network Error: Please disconnect from the internet and Log In,\nor try again later.";

    [SerializeField] InputField _usernameInput;
    [SerializeField] InputField _passwordInput;

    [SerializeField] Toggle _rememberMeToggle;
    [SerializeField] Text _userFeedback;
    [SerializeField] GameObject _loadingScreen;
    [SerializeField] RegistrationView _registrationView;

    [SerializeField]
    Button _accountHint;
    [SerializeField]
    Button _closeAccountHint;
    [SerializeField]
    GameObject _accountHintObject;
    [SerializeField] CreateProfileNameView _createProfileNameView;
    [SerializeField] ProfileSelectionView _profileSelectionView;

    ShowHideAnimationHelper _animationHelper;
    Color _inputsNormalColor;
    string _password;
    string _userName;

    //==================================================================================
    void Awake()
    {
        // Captures the username field's editor-set background color before any error tint, so
        // AuthenticationError(false, ...) can restore both inputs to it.
        _inputsNormalColor = _usernameInput.GetComponent<Image>().color;

        // Subscribing in Awake means events raised before Start already reach the panel.
        LoginManager.OnStartAuthProcess += OnStartAuthProcess;
        LoginManager.OnUserLogInComplete += UserLogInComplete;
        LoginManager.OnUserLogInFail += OnUserLogInFail;
        TabSelector.IsEnabled = true;
        _animationHelper = GetComponent<ShowHideAnimationHelper>();

        // The hint button toggles: it passes the inverse of the hint object's current active
        // state, so one click opens the hint and the next closes it.
        _accountHint.onClick.AddListener(() => ShowMasterAccountHint(!_accountHintObject.activeSelf));
        _closeAccountHint.onClick.AddListener(() => ShowMasterAccountHint(false));
    }

    //==================================================================================
    void Start()
    {
        ClearAuthenticationError();

        // Mirrors the stored RememberUser preference in the toggle; Submit later reads the toggle,
        // not LoginManager, when it authenticates.
        UpdateRememberMeToggle(LoginManager.RememberUser);

        // Either a logged-in or a skipped-login state means no login is needed, so the panel stays
        // hidden.
        if (LoginManager.IsUserLoggedIn || LoginManager.IsUserSkippedLogIn)
        {
            // don't show animation if we don't need to log in
            _loadingScreen.SetActive(false);
        }
        else
        {
            ShowHideAnimation(true);
        }
    }

    //==========================================================================
    void OnDestroy()
    {
        LoginManager.OnStartAuthProcess -= OnStartAuthProcess;
        LoginManager.OnUserLogInComplete -= UserLogInComplete;
        LoginManager.OnUserLogInFail -= OnUserLogInFail;
    }

    //==========================================================================
    void ShowMasterAccountHint(bool value)
    {
        _accountHintObject.SetActive(value);
    }

    //==========================================================================
    void OnUserLogInFail(AuthErrorCode errorCode, string error)
    {
        // Reveals the panel again and removes the loading screen that Submit or OnStartAuthProcess
        // showed.
        ShowHideAnimation(true);
        _loadingScreen.SetActive(false);

        // Only UserNotInDBError and AuthError produce a visible message; any other code just
        // reopens the panel with no error text.
        switch (errorCode)
        {
            case AuthErrorCode.UserNotInDBError:
                AuthenticationError(true, LocalizationManager.GetLocalizedString(sError_UserNotInDB));
                break;
            case AuthErrorCode.AuthError:
                AuthenticationError(true, LocalizationManager.GetLocalizedString(sError_CredentialsFailed));
                break;
            default:
                break;
        }

        // Any failure unticks remember-me, so a retry is not remembered unless the user ticks it
        // again.
        UpdateRememberMeToggle(false);
    }

    //==========================================================================
    void UserLogInComplete()
    {
        Hide();

        // Uses the username and password saved by Submit; if Submit never ran, both fields are
        // still null. The callback calls ProfileSelectionView.ShowIfSelected.
        _createProfileNameView.ShowForUser(LoginManager.MasterUser, _userName, _password, () =>
        {
            _profileSelectionView.ShowIfSelected();
        });
    }

    //==========================================================================
    void OnStartAuthProcess(String username)
    {
        // Slide down the Login panel if the username and password present;
        ShowHideAnimation(false);
        _loadingScreen.SetActive(true);
        // Shows the account being verified in the field even when the process was not started from
        // Submit.
        _usernameInput.text = username;
    }

    //==========================================================================
    void AuthenticationError(bool iserror, string errorMessage)
    {
        // Only an error reopens the panel; clearing with iserror false leaves the panel and
        // loading screen as they are, so Submit can clear old errors without showing the panel
        // again.
        if (iserror)
        {
            ShowHideAnimation(true);
            _loadingScreen.SetActive(false);
        }

        // Tints both inputs on error, or restores the color captured in Awake.
        _usernameInput.GetComponent<Image>().color = iserror ? new Color(255, 0, 0, 0.5f) : _inputsNormalColor;
        _passwordInput.GetComponent<Image>().color = iserror ? new Color(255, 0, 0, 0.5f) : _inputsNormalColor;

        // The text is set even when clearing, so an empty message replaces old text before the
        // label is hidden.
        _userFeedback.SetLocalizedText(errorMessage);
        _userFeedback.gameObject.SetActive(iserror);
    }

    //==========================================================================
    void ClearAuthenticationError()
    {
        AuthenticationError(false, String.Empty);
    }

    //==========================================================================
    void UpdateRememberMeToggle(bool value)
    {
        _rememberMeToggle.isOn = value;
    }

    //==========================================================================
    void ShowHideAnimation(bool show)
    {
        _animationHelper.Show(show);
    }

    //==========================================================================
    void Hide()
    {
        ClearAuthenticationError();
        _loadingScreen.SetActive(false);
        // Slides the panel out only when it is currently shown.
        if (_animationHelper.IsShowed)
        {
            _animationHelper.Show(false);
        }

        // Handedness is pushed to the security service only while it reports a connection.
        if ( Security.SecurityWrapperService.Instance.IsConnected )
        {
            Security.SecurityWrapperService.Instance.SetHandedness(ApplicationDataManager.instance.GetPlayerHandednessIsLefty());
        }
        ShowMasterAccountHint(false);
    }

    //==========================================================================
    public void CreateAccount()
    {
        // Hands this panel's GameObject to the registration view when registration starts.
        _registrationView.AccountRegistrationStart(gameObject);
    }

    //==========================================================================
    public void ForgotPassword()
    {
        // Opens the password-reset page in the system browser.
        Application.OpenURL("https://accounts.example/login/reset.php?app=1&site=launchmonitor&ReturnURL=https%3A%2F%2Fwww.vendor.example%2F%0A%0A%0A");
    }

    //==========================================================================
    public void Submit()
    {
        ClearAuthenticationError();

        // Both values are trimmed, so surrounding spaces in the password are dropped before the
        // empty check and before sending.
        _userName = _usernameInput.text.Trim();
        _password = _passwordInput.text.Trim();
        // The password field is emptied and deselected before validation, so even a rejected
        // submit leaves no password on screen.
        _passwordInput.text = string.Empty;
        _passwordInput.GetComponent<InputFieldFocusModifier>().OnDeselect(null);

        ShowMasterAccountHint(false);

        // Example: a username of three spaces trims to empty, so no request is sent and the
        // blank-data error is shown.
        if (String.IsNullOrEmpty(_userName) || String.IsNullOrEmpty(_password))
        {
            AppLog.Log("Login::UICALL_SubmitCredentials, User name or Password in login form empty");
            AuthenticationError(true, LocalizationManager.GetLocalizedString(sError_BlankData));
            return;
        }

        AppLog.Log("Send login request");

        // Slide up the Login panel;
        ShowHideAnimation(false);

        _loadingScreen.SetActive(true);
        // The remember flag comes from the toggle's current state; the outcome arrives later
        // through UserLogInComplete or OnUserLogInFail.
        LoginManager.AuthenticateUser(_userName, _password, _rememberMeToggle.isOn);
    }

    //==========================================================================
    public void RegisterLater()
    {
        // Sets the same skip flag that Start checks to keep the panel hidden.
        LoginManager.IsUserSkippedLogIn = true;
        Hide();
    }

    //==========================================================================
    public void LogOut()
    {
        // The null-conditional skips the reset when the username field has no
        // InputFieldFocusModifier.
        _usernameInput.GetComponent<InputFieldFocusModifier>()?.ResetInputField();
        LoginManager.IsUserSkippedLogIn = false;
        ShowHideAnimation(true);
        _loadingScreen.SetActive(false);
        // After LoginManager logs out, the data synchronization, equipment sync and web service
        // state are reset and remember-me is cleared.
        LoginManager.LogOut();
        Data.SynchronizationManager.Reset();
        EquipmentSyncManager.Reset();
        WebService.Reset();
        UpdateRememberMeToggle(false);
    }
}
