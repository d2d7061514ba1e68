/*
 * Runs a multi-screen account registration and password reset flow. It shows one screen at a time,
 * checks each screen's input, calls LoginManager for uniqueness checks, password reset and account
 * creation, and returns to the screen that opened it. screenIterator and SCREEN_ORDER track the
 * current registration step, and MoveForward, MoveBackward and MoveScreen switch between steps.
 * Account creation runs as a name check, then an input check, then a request whose outcome arrives
 * through LoginManager or FriendManager events; these are subscribed just before the request and
 * removed on success or failure. Start must run before any screen switch, because it fills the
 * list of screens to hide.
 */
using Data;
using DalviRelWrapper;
using DalviRelWrapper.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegistrationView : MonoBehaviour
{
    public readonly static Color NormalTextColor = new Color32(50, 50, 50, 180);
    public readonly static Color32 ErrorTextColor = new Color32(50, 50, 50, 180);
    public readonly static Color32 ErrorFillColor = new Color32(255, 152, 152, 180);

    GameObject callingScreen; // This is the screen that called the flow of this view
    /// <summary>
    /// Holds the current registration step as the int value of a SCREEN_ORDER member; MoveForward
    /// and MoveBackward keep it between CALLER and REG_3.
    /// </summary>
    int screenIterator;

    public GameObject ExitBtn;

    [Header("Registration")]
    public RegistrationScreen1 _regScreen1;
    public RegistrationScreen2 _regScreen2;
    public RegistrationScreen3 _regScreen3;
    public GameObject EmailIsNotUniquePopup;
    public GameObject Loading;

    public GameObject CreateAccountError;
    public Text CreateAccountErrorText;

    [Header("ResetPass")]
    public ForgotPasswordScreen1 _forgot_screen1;
    public ForgotPasswordScreen2 _forgot_screen2;

    [Header("Screens")]
    public GameObject NoConnectionScreen;
    /// <summary>
    /// TurnOffAllScreens deactivates every entry. callingScreen is not in this list, so hiding all
    /// screens leaves the caller's own active state unchanged.
    /// </summary>
    List<GameObject> allScreens;

    [Header("Connecting")]
    public bool BypassConnectionScreens = false;

    // Start is called before the first frame update
    void Start()
    {
        // The order of the entries does not matter, because the list is only used to deactivate
        // all of them.
        allScreens = new List<GameObject>();
        allScreens.Add(_forgot_screen1.gameObject);
        allScreens.Add(_forgot_screen2.gameObject);
        allScreens.Add(_regScreen1.gameObject);
        allScreens.Add(_regScreen2.gameObject);
        allScreens.Add(_regScreen3.gameObject);
        allScreens.Add(NoConnectionScreen);
    }

    /// <summary>
    /// With showBG false it also hides the whole view through ShowHideAnimationHelper, along with
    /// the exit button, as when the flow ends. With true it keeps the exit button up because
    /// another screen is about to be shown.
    /// </summary>
    public void TurnOffAllScreens(bool showBG)
    {
        if (!showBG)
        {
            GetComponent<ShowHideAnimationHelper>().Show(false);
            ExitBtn.SetActive(false);
        }
        else
            ExitBtn.SetActive(true);

        foreach (GameObject go in allScreens)
            go.SetActive(false);
    }

    #region BTN Events
    /// <summary>
    /// Stores the caller so that cancelling can reactivate it, and resets the first reset-password
    /// screen before showing it.
    /// </summary>
    public void ForgotPassWordStart(GameObject caller)
    {
        callingScreen = caller;
        GetComponent<ShowHideAnimationHelper>().Show(true);
        TurnOffAllScreens(true);
        _forgot_screen1.ResetScreen();
        _forgot_screen1.gameObject.SetActive(true);
    }

    /// <summary>
    /// Needs callingScreen to have been set by an earlier ForgotPassWordStart or
    /// AccountRegistrationStart.
    /// </summary>
    public void UICALL_CancelForgotPassword()
    {
        TurnOffAllScreens(false);
        callingScreen.gameObject.SetActive(true);
    }

    public void AccountRegistrationStart(GameObject caller)
    {
        callingScreen = caller;
        GetComponent<ShowHideAnimationHelper>().Show(true);
        TurnOffAllScreens(true);

        if (NetworkInternetVerification.instance.VerifyInternetAvailability() == NetworkInternetVerification.NET_STATES.VERIFIED_ONLINE
            || BypassConnectionScreens)
        {
            // Starting at CALLER makes the following MoveForward step to REG_1: 1 becomes 2, and
            // the first registration screen is shown.
            screenIterator = (int)SCREEN_ORDER.CALLER;
            MoveForward();
        }
        else
        {
            NoConnectionScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Advances only when CheckErrors returns false. Inputs are switched off with
    /// SetActiveUIElements(false) while the asynchronous email check runs, and both callbacks
    /// switch them back on.
    /// </summary>
    public void Registration1_Check()
    {
        if (!_regScreen1.CheckErrors())
        {
            _regScreen1.SetActiveUIElements(false);
            LoginManager.CheckEmailUniqueness(_regScreen1.Email.text,
                (result) =>
                {
                    if(result)
                    {
                        TurnOffAllScreens(true);
                        // screenIterator is still REG_1 at this point, so this step shows REG_2.
                        MoveForward();
                    }
                    else
                    {
                        // A taken email keeps the user on the first screen and shows a popup.
                        EmailIsNotUniquePopup.gameObject.SetActive(true);
                    }

                    _regScreen1.SetActiveUIElements(true);
                }, 
                (err) =>
                {
                    _regScreen1.SetActiveUIElements(true);
                    // When the request itself fails, only a log entry is written, and the user
                    // stays on the first screen.
                    AppLog.LogError("Error during check email address uniqueness - " + err);
                });
        }
    }

    public void Registration2_Check()
    {
        if (! _regScreen2.CheckErrors())
        {
            TurnOffAllScreens(true);
            MoveForward();
        }
    }

    public void UICALL_ReturnToRegistration1()
    {
        TurnOffAllScreens(true);

        // Setting the step directly keeps later MoveForward and MoveBackward calls in line with
        // the screen shown.
        screenIterator = (int)SCREEN_ORDER.REG_1;
        _regScreen1.gameObject.SetActive(true);

        // Leaving the third screen this way also clears its errors and unticks the terms toggle,
        // so the terms must be accepted again.
        _regScreen3.DisableErrors();
        _regScreen3.TOS.isOn = false;
    }

    public void ResetPassword()
    {
        if (!_forgot_screen1.CheckErrors())
        {
            // Copied into a local so the success callback shows the address that was submitted.
            string username = _forgot_screen1.ResetPasswordEmail.text;
            LoginManager.ResetPassword(username,
                () =>
                {
                    AppLog.Log($"Password was success reset for user {username}");
                    _forgot_screen2.PasswordSentLabel.text = username;
                    TurnOffAllScreens(true);
                    _forgot_screen2.gameObject.SetActive(true);
                },
                (code, err) =>
                {
                    // Every code is logged and shown on the screen.
                    switch (code)
                    {
                        case AuthErrorCode.ResetPasswordError:
                        default:
                            {
                                AppLog.LogError($"Password reset was fail. Reason: {err}");
                                _forgot_screen1.ShowError(err);
                            }
                            break;
                    }
                } );
        }
    }
    #endregion

    #region Create account

    /// <summary>
    /// First step of account creation: the profile name must be unused before CreateAccountProcess
    /// runs. On success the inputs stay disabled, because the request outcome re-enables them. A
    /// taken name or a failed check re-enables them and shows the text in the email error slot.
    /// </summary>
    public void CreateAccount()
    {
        _regScreen3.SetActiveUIElements(false);

        LoginManager.CheckUserUniqueness(_regScreen3.ProfileNameInput.text,
            (result) =>
            {
                if (result)
                {
                    CreateAccountProcess();
                }
                else
                {
                    _regScreen3.SetActiveUIElements(true);
                    _regScreen3.SetEmailError("This Profile Name already taken");
                }
            },
            (err) =>
            {
                _regScreen3.SetActiveUIElements(true);
                _regScreen3.SetEmailError(err);
            });
    }

    private void CreateAccountProcess()
    {
        if (!_regScreen3.CheckErrors())
        {
            // The hand ticked on the first screen; GenerateParameters reads it back from the pref.
            bool isLefthanded = _regScreen1.LeftHandToggle.isOn;

            ApplicationDataManager.instance.SetUserHandednessFromRegistration(isLefthanded);

            // Subscribed before the request is sent, so a completion or failure event raised
            // during the call is still handled; both handlers remove these subscriptions again.
            AddUserLoginSubscriptions();
            // With no master user, LoginManager creates the account; otherwise FriendManager
            // creates a friend account. Both receive the same parameter set.
            if (LoginManager.MasterUser == null)
                LoginManager.CreateAccount(GenerateParameters());
            else
                FriendManager.CreateFriendAccount(GenerateParameters());

            CreateAccountError.SetActive(false);
            // Loading stays visible until OnCreateAccountFinished or OnCreateAccountError hides
            // it.
            Loading.SetActive(true);
        }
        else
        {
            _regScreen3.SetActiveUIElements(true);
        }
    }

    /// <summary>
    /// Shared failure path for LoginManager.OnUserLogInFail and FriendManager.OnErrorAddFriend. It
    /// re-enables the inputs, drops the event subscriptions and hides Loading.
    /// </summary>
    void OnCreateAccountError(AuthErrorCode authErrorCode, string errorMessage)
    {
        _regScreen3.SetActiveUIElements(true);

        RemoveUserLoginSubscriptions();

        // A null message falls back to the code's name, so an AuthError with no text shows
        // "AuthError".
        errorMessage = errorMessage ?? authErrorCode.ToString();

        if (authErrorCode == AuthErrorCode.AuthError)
        {
            if (errorMessage.Contains("Email"))
            {
                _regScreen3.SetEmailError(errorMessage);
            }

            if (errorMessage.Contains("Password"))
            {
            }
        }

        Loading.SetActive(false);
        // The message is always shown in the email error slot, whatever its code.
        _regScreen3.SetEmailError(errorMessage);
    }

    void OnCreateAccountError(AuthenticateCallbackError error) =>
        OnCreateAccountError(error.ErrorCode, error.ErrorMessage);

    /// <summary>
    /// Success path: it clears all three registration screens so the next registration starts
    /// empty, and hides the whole view with TurnOffAllScreens(false).
    /// </summary>
    public void OnCreateAccountFinished()
    {
        _regScreen3.SetActiveUIElements(true);

        RemoveUserLoginSubscriptions();

        CreateAccountError.SetActive(false);

        _regScreen1.ClearScreen();
        _regScreen2.ClearScreen();
        _regScreen3.ClearScreen();

        Loading.SetActive(false);
        TurnOffAllScreens(false);
    }

    /// <summary>
    /// Adapter for events that pass a User; the value is ignored.
    /// </summary>
    void OnCreateAccountFinished(User user) => OnCreateAccountFinished();

    /// <summary>
    /// Builds the form fields for account creation. Required fields are always present, and
    /// optional ones are added only when filled in. In names, the lead source and address lines,
    /// spaces become %20, so "New York" becomes "New%20York"; other characters are sent as typed.
    /// Country and state are sent as their mapped codes, and only when the code table holds the
    /// chosen value. A lead source is skipped while the dropdown still reads "Select...".
    /// </summary>
    Dictionary<string, string> GenerateParameters()
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>()
        {
            {"username", _regScreen3.ProfileNameInput.text },
            {"password", _regScreen3.RegistrationPassword.text },
            {"email", _regScreen1.Email.text },
            {"nickname", _regScreen3.ProfileNameInput.text },
            {"gender", _regScreen1.Male.isOn ? "M" : "F" },
            {"firstname", _regScreen1.FirstName.text.Replace(" ", "%20")},
            {"lastname", _regScreen1.LastName.text.Replace(" ", "%20")},
            {"dexterity", PlayerPrefsX.GetBool("OfflineModeIsLefty") ? "L" : "R" }
        };

        // Lead source info
        if (!string.IsNullOrEmpty(_regScreen1.WhereFindUs.captionText.text) && !_regScreen1.WhereFindUs.captionText.text.Equals("Select...")) // Dropdown
            parameters.Add("lead_source", _regScreen1.WhereFindUs.captionText.text.Replace(" ", "%20"));

        // Address info
        if (!string.IsNullOrEmpty(_regScreen2.CountryValue) && _regScreen2.CountryCodes.ContainsKey(_regScreen2.CountryValue)) // Country Dropdown
            parameters.Add("country", _regScreen2.CountryCodes[_regScreen2.CountryValue]);
        if (!string.IsNullOrEmpty(_regScreen2.Address1.text))
            parameters.Add("shipping_address1", _regScreen2.Address1.text.Replace(" ", "%20"));
        if (!string.IsNullOrEmpty(_regScreen2.Address2.text))
            parameters.Add("shipping_address2", _regScreen2.Address2.text.Replace(" ", "%20"));
        if (!string.IsNullOrEmpty(_regScreen2.City.text))
            parameters.Add("shipping_city", _regScreen2.City.text.Replace(" ", "%20"));
        if (!string.IsNullOrEmpty(_regScreen2.StateValue) && _regScreen2.StateCodes.ContainsKey(_regScreen2.StateValue)) // State Dropdown
            parameters.Add("shipping_state", _regScreen2.StateCodes[_regScreen2.StateValue]);
        if (!string.IsNullOrEmpty(_regScreen2.Zip.text))
            parameters.Add("shipping_postal_code", _regScreen2.Zip.text);
        if (!string.IsNullOrEmpty(_regScreen1.Telephone.text))
            parameters.Add("phone_number", _regScreen1.Telephone.text);

        return parameters;
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// The order of the members matters, because MoveForward and MoveBackward step through them by
    /// int value. MIN (0) and MAX (5) only act as bounds and are never shown.
    /// </summary>
    enum SCREEN_ORDER
    {
        MIN,
        CALLER,
        REG_1, 
        REG_2,
        REG_3,
        MAX
    }

    /// <summary>
    /// Stepping past REG_3 stays on REG_3: 4 becomes 5, which equals MAX, and is set back to 4.
    /// </summary>
    void MoveForward()
    {
        screenIterator++;
        if (screenIterator >= (int)SCREEN_ORDER.MAX)
        {
            screenIterator = (int)SCREEN_ORDER.REG_3;
        }
        MoveScreen(screenIterator);
    }

    /// <summary>
    /// Stepping back from REG_1 reaches CALLER and returns to the opening screen; from CALLER, 0 is
    /// clamped back to 1, so the caller is shown again.
    /// </summary>
    public void MoveBackward()
    {
        screenIterator--;
        if (screenIterator <= (int)SCREEN_ORDER.MIN)
        {
            screenIterator = (int)SCREEN_ORDER.CALLER;
        }
        MoveScreen(screenIterator);
    }

    void MoveScreen(int index)
    {
        SCREEN_ORDER order = (SCREEN_ORDER)index;

        // Everything is hidden first so that only the selected screen ends up active. For CALLER,
        // the view and exit button are then hidden too.
        TurnOffAllScreens(true);
        switch (order)
        {
            case SCREEN_ORDER.CALLER:
                TurnOffAllScreens(false);
                callingScreen.SetActive(true);
                break;
            case SCREEN_ORDER.REG_1:
                _regScreen1.gameObject.SetActive(true);
                break;
            case SCREEN_ORDER.REG_2:
                _regScreen2.gameObject.SetActive(true);
                break;
            case SCREEN_ORDER.REG_3:
                _regScreen3.gameObject.SetActive(true);
                // Entering the final screen focuses the profile name and hides the error and
                // loading indicators left by an earlier attempt.
                _regScreen3.ProfileNameInput.Select();
                CreateAccountError.SetActive(false);
                Loading.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Routes a friend creation error string into the shared error handler as an AuthError.
    /// </summary>
    private void FriendManager_OnErrorAddFriend(string error) => OnCreateAccountError(AuthErrorCode.AuthError, error);

    /// <summary>
    /// Must mirror RemoveUserLoginSubscriptions handler for handler, so that the finished and error
    /// paths remove exactly what was added here.
    /// </summary>
    private void AddUserLoginSubscriptions()
    {
        LoginManager.OnUserLogInComplete += OnCreateAccountFinished;
        FriendManager.OnAddFriend += OnCreateAccountFinished;
        LoginManager.OnUserLogInFail += OnCreateAccountError;
        FriendManager.OnErrorAddFriend += FriendManager_OnErrorAddFriend;
    }

    private void RemoveUserLoginSubscriptions()
    {
        LoginManager.OnUserLogInComplete -= OnCreateAccountFinished;
        FriendManager.OnAddFriend -= OnCreateAccountFinished;
        LoginManager.OnUserLogInFail -= OnCreateAccountError;
        FriendManager.OnErrorAddFriend -= FriendManager_OnErrorAddFriend;
    }

    #endregion
}
