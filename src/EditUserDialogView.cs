/*
 * Shows one user's account panel with email, nickname and a colour swatch, and routes delete, log
 * out, name edit and colour pick actions. ShowForUser must run before any button is pressed, since
 * every handler reads User, and Init must supply the list view that carries out deletion and
 * logout. Awake subscribes to LoginManager events that refresh the buttons and nickname, and
 * OnDestroy removes them. Delete and edit are refused while offline with a localized error.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditUserDialogView : MonoBehaviour
{
    private const string IsEditAnimParam = "IsEdit";
    private const string NotAllowedOfflineText = "MAccounts_NotAllowedOffline";

    [SerializeField] private Button _deleteUserButton;
    [SerializeField] private Button _logOutButton;
    [SerializeField] private Button _editButton;
    [SerializeField] private Button _selectColorButton;
    [SerializeField] private Text _emailText;
    [SerializeField] private Text _nickNameText;
    [SerializeField] private Text _errorText;
    [SerializeField] private Image _selectButtonImage;
    [SerializeField] private Animator _animator;
    [SerializeField] private ColorPickerView _colorPickerView;
    [SerializeField] private EditProfileNameView _editProfileNameView;

    private UserListView _userListView;

    /// <summary>
    /// Set only by ShowForUser; the button handlers and event callbacks all read it.
    /// </summary>
    public Data.User User { get; private set; }

    private void Awake()
    {
        // These subscriptions persist while the panel is hidden, since only Awake and OnDestroy
        // add and remove them.
        LoginManager.OnCurrentUserChanged += UpdateButtons;
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;

        _selectColorButton.onClick.AddListener(() =>
        {
            _colorPickerView.ShowForUser(User, OnUserChangeColor);
        });

        _editButton.onClick.AddListener(OnEditButtonClick);
        _deleteUserButton.onClick.AddListener(OnDeleteUserClick);
        _logOutButton.onClick.AddListener(OnLogOutButtonClick);
    }

    public void Init(UserListView userListView)
    {
        _userListView = userListView;
    }

    public void ShowForUser(Data.User user)
    {
        User = user;
        Show(true);
        UpdateButtons();
        _animator.SetBool(IsEditAnimParam, true);
        // The swatch colour is read from the master user's settings, keyed by this user's
        // DalviRelId.
        _selectButtonImage.color = LoginManager.MasterUser.Settings.GetUserColor(user.DalviRelId);
        UpdateView();
        // Clears any error left from the user previously shown in this panel.
        _errorText.text = string.Empty;
    }

    private void UpdateButtons()
    {
        // The master user can be neither deleted nor logged out; log out also needs the user's
        // login to be remembered under their nickname.
        bool isMasterUser = User == LoginManager.MasterUser;
        _deleteUserButton.gameObject.SetActive(!isMasterUser);
        _logOutButton.gameObject.SetActive(!isMasterUser && LoginManager.IsUserRemembered(User.NickName));
    }

    public void Hide()
    {
        Show(false);
    }

    private void UpdateView()
    {
        _emailText.text = User.Email;
        _nickNameText.text = User.NickName;
    }

    private void OnDeleteUserClick()
    {
        if (!LoginManager.IsInternetAvailable)
        {
            ShowOfflineError();
            return;
        }

        _userListView.DeleteUser(User);
        Show(false);
    }

    private void OnEditButtonClick()
    {
        if (!LoginManager.IsInternetAvailable)
        {
            ShowOfflineError();
            return;
        }

        var token = LoginManager.GetUserToken(User.NickName);

        // A null, empty or whitespace token means no session, so the name editor stays closed and
        // an inline message is shown instead.
        if (string.IsNullOrWhiteSpace(token))
        {
            _errorText.text = $"{User.NickName} is not logged in. Try to log in first.";
            return;
        }

        _editProfileNameView.ShowForUser(User);
    }

    private void ShowOfflineError()
    {
        _errorText.SetLocalizedText(NotAllowedOfflineText);
    }

    private void OnLogOutButtonClick()
    {
        _errorText.text = string.Empty;
        _userListView.LogOutUser(User);
        Show(false);
    }

    /// <summary>
    /// Picker callback; it only recolours the swatch here.
    /// </summary>
    private void OnUserChangeColor(Color color)
    {
        _selectButtonImage.color = color;
    }

    private void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= UpdateButtons;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }

    private void LoginManager_OnUpdateNickName()
    {
        _nickNameText.text = User.NickName;
    }
}
