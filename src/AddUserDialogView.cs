/*
 * Runs the dialog that logs in an extra user account and adds it as a friend. Login checks the
 * name field, then the password field, then the internet check, and stops at the first one that
 * fails. If all pass, it shows the wait panel, subscribes to the FriendManager result events and
 * calls AddFriend. The success handler and the error handler both remove the subscriptions. On
 * success, a name containing "@" goes on to the profile-name dialog before this dialog hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddUserDialogView : MonoBehaviour
{
    private const string IsEditAnimParam = "IsEdit";

    [SerializeField]
    private Button _loginButton = null;

    [SerializeField]
    private Button _forgotPasswordButton = null;

    [SerializeField]
    private Button _signUpButton = null;

    [SerializeField]
    private Button _closeButton = null;

    [SerializeField]
    private InputField _nameInputField = null;

    [SerializeField]
    private InputField _passwordInputField = null;

    [SerializeField]
    private Toggle _rememberPasswordToggle = null;

    [SerializeField]
    private Animator _animator = null;

    [SerializeField]
    private Text _errorText = null;

    [SerializeField]
    private GameObject _waitPanel = null;

    [SerializeField]
    private RegistrationView _registrationView;

    [SerializeField]
    private CreateProfileNameView _createProfileNameView;

    [Header("Error input colors")]
    [SerializeField]
    private ColorBlock _errorInputColors = new ColorBlock();

    /// <summary>
    /// Saved in Awake before any error colouring, so ResetInputErrorColor can always restore the
    /// designer's original field colours.
    /// </summary>
    private ColorBlock _normalEmailColors;
    private ColorBlock _normalPasswordColors;
    void Awake()
    {
        _normalEmailColors = _nameInputField.colors;
        _normalPasswordColors = _passwordInputField.colors;
        _closeButton.onClick.AddListener(() => { Show(false); });
    }

    private void Start()
    {
        _loginButton.onClick.AddListener(OnLoginClick);
        _forgotPasswordButton.onClick.AddListener(OnForgotPasswordClick);
        _signUpButton.onClick.AddListener(OnSignUpClick);
    }

    /// <summary>
    /// Works as a toggle: when the dialog is already open it resets the colours and hides.
    /// Otherwise it clears both fields and the toggle, then opens in non-edit mode.
    /// </summary>
    public void ShowAddNewUser()
    {
        if (gameObject.activeSelf)
        {
            ResetInputErrorColor();
            Show(false);
            return;
        }
        _nameInputField.text = _passwordInputField.text = string.Empty;
        _rememberPasswordToggle.isOn = false;
        Show(true);
        // The animator flag is set after Show(true) has activated the object.
        _animator.SetBool(IsEditAnimParam, false);
    }

    private void OnLoginClick()
    {
        _errorText.text = string.Empty;
        ResetInputErrorColor();
        // Because the checks return early, leaving both fields empty highlights only the name
        // field.
        if (string.IsNullOrWhiteSpace(_nameInputField.text))
        {
            _nameInputField.colors = _errorInputColors;
            return;
        }
        if (string.IsNullOrWhiteSpace(_passwordInputField.text))
        {
            _passwordInputField.colors = _errorInputColors;
            return;
        }
        if (!LoginManager.IsInternetAvailable)
        {
            // The error handler is reused to show the message. Its unsubscribe step does nothing
            // here, since removing a handler that was never added is a no-op.
            FriendManager_OnErrorAddFriend("Internet is not available.");
            return;
        }
        ShowWaitPanel(true);
        // Subscribing before AddFriend means the handlers are attached even if the result event
        // fires during the call.
        FriendManager.OnAddFriend += FriendManager_OnAddFriend;
        FriendManager.OnErrorAddFriend += FriendManager_OnErrorAddFriend;
        FriendManager.AddFriend(_nameInputField.text, _passwordInputField.text, _rememberPasswordToggle.isOn);
    }

    private void ResetInputErrorColor()
    {
        _nameInputField.colors = _normalEmailColors;
        _passwordInputField.colors = _normalPasswordColors;
    }

    private void OnForgotPasswordClick()
    {
        _errorText.text = string.Empty;
        _registrationView.ForgotPassWordStart(gameObject);
        ResetInputErrorColor();
    }

    private void OnSignUpClick()
    {
        _errorText.text = string.Empty;
        Show(false);
        _registrationView.AccountRegistrationStart(gameObject);
        ResetInputErrorColor();
    }

    public void Show(bool value)
    {
        _errorText.text = string.Empty;
        gameObject.SetActive(value);
    }

    private void ShowWaitPanel(bool value)
    {
        _waitPanel.SetActive(value);
    }

    private void FriendManager_OnAddFriend(Data.User value)
    {
        ShowWaitPanel(false);
        UnsubscribeEvents();
        // The field text is read here, before Show(false) hides the dialog. A null callback is
        // passed, so nothing is run when the name step ends.
        if (_nameInputField.text.Contains("@"))
        {
            _createProfileNameView.ShowForUser(value, _nameInputField.text, _passwordInputField.text, null);
        }
        Show(false);
    }

    private void FriendManager_OnErrorAddFriend(string error)
    {
        _errorText.text = error;
        ShowWaitPanel(false);
        UnsubscribeEvents();
    }

    private void UnsubscribeEvents()
    {
        FriendManager.OnAddFriend -= FriendManager_OnAddFriend;
        FriendManager.OnErrorAddFriend -= FriendManager_OnErrorAddFriend;
    }

    /// <summary>
    /// Every hide passes through here, so the error highlights never persist to the next opening.
    /// </summary>
    private void OnDisable()
    {
        ResetInputErrorColor();
    }

    /// <summary>
    /// The FriendManager events are reached through the type, so a request still pending when this
    /// object is destroyed must not call back into it.
    /// </summary>
    private void OnDestroy()
    {
        UnsubscribeEvents();
    }
}
