/*
 * Asks for the password of a named profile. EnterPasswordFor resets the form. If LoginManager
 * remembers the user, it starts a session login at once; otherwise it waits for the login button.
 * Both paths attach to LoginManager's quiet-user events and show a wait panel. On success the user
 * is activated, and after half a second this view and its caller are hidden. On failure the error
 * code and message are shown. Both handlers are detached when either result arrives.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EnterPasswordView : MonoBehaviour
{
    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private Button _loginButton;

    [SerializeField]
    private Button _forgotPasswordButton;

    [SerializeField]
    private InputField _passwordInputField;

    [SerializeField]
    private Toggle _rememberPasswordToggle;

    [SerializeField]
    private GameObject _waitPanel;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private RegistrationView _registrationView;

    private ShowHideAnimationHelper _showHideAnimationHelper;
    private string _nickName;
    private IShowable _caller;

    private void Awake()
    {
        // The helper may be missing. In that case Show does nothing, because it uses a
        // null-conditional call.
        _showHideAnimationHelper = GetComponent<ShowHideAnimationHelper>();
    }

    private void Start()
    {
        _closeButton.onClick.AddListener(() =>
        {
            Show(false);
        });

        _loginButton.onClick.AddListener(OnLoginClick);
        _forgotPasswordButton.onClick.AddListener(OnForgotPasswordClick);
    }

    public void EnterPasswordFor(string nickName, IShowable caller)
    {
        _caller = caller;
        _errorText.text = string.Empty;
        _nickName = nickName;
        _passwordInputField.text = string.Empty;

        // For a remembered user the session login starts before the view is shown, and the
        // remember toggle is switched on.
        if (LoginManager.IsUserRemembered(nickName))
        {
            AutoLoginUser(nickName);
            _rememberPasswordToggle.isOn = true;
        }
        else
        {
            _rememberPasswordToggle.isOn = false;
        }

        Show(true);
    }

    private void OnForgotPasswordClick()
    {
        Show(false);
        _registrationView.ForgotPassWordStart(gameObject);
    }

    private void OnLoginClick()
    {
        _errorText.text = string.Empty;
        // An empty password returns silently. The error text was already cleared, so no message
        // appears.
        if (string.IsNullOrEmpty(_passwordInputField.text))
        {
            return;
        }

        // The handlers are removed before they are added, so repeated clicks never attach them
        // twice. Removing a handler that was never added has no effect in C#.
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        _waitPanel.SetActive(true);
        LoginManager.AuthenticateUser(_nickName, _passwordInputField.text, _rememberPasswordToggle.isOn);
    }

    private void AutoLoginUser(string nickName)
    {
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;

        LoginManager.OnQuietUserReady += LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady += LoginManager_OnQuietUserNotReady;

        _waitPanel.SetActive(true);
        LoginManager.AuthenticateUserUsingSession(nickName, true, true);
    }

    private void LoginManager_OnQuietUserNotReady(AuthenticateCallbackError error)
    {
        _waitPanel.SetActive(false);
        // The code and message are joined with one space.
        _errorText.text = $"{error.ErrorCode} {error.ErrorMessage}";
        LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
        LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
    }

    private void LoginManager_OnQuietUserReady(Data.User user)
    {
        // The event may fire for other users. Only the expected nickname ends the wait; for anyone
        // else the handlers stay attached.
        if (user.NickName == _nickName)
        {
            LoginManager.OnQuietUserReady -= LoginManager_OnQuietUserReady;
            LoginManager.OnQuietUserNotReady -= LoginManager_OnQuietUserNotReady;
            LoginManager.ActivateUser(_nickName);
            StartCoroutine(WaitAndHide());
        }
    }

    private IEnumerator WaitAndHide()
    {
        // Realtime seconds are used, so the delay also ends while Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(.5f);

        _waitPanel.SetActive(false);
        Show(false);

        // The caller may be null, and then only this view is hidden.
        _caller?.Hide();
    }

    public void Show(bool value)
    {
        _showHideAnimationHelper?.Show(value);
    }
}
