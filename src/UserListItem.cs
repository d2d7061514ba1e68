/*
 * Shows one row of the user list: the nickname in upper case, a master-account marker, an
 * active-user marker and the user's color. Edit objects switch when the owning UserListView
 * announces which row begins editing. Init must run first, because it stores the list view and the
 * user that the handlers read. LoginManager and FriendManager events are added in Awake and
 * removed in OnDestroy. The list view's event is attached only while the row is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserListItem : MonoBehaviour {

    [SerializeField]
    private Button _editButton;

    [SerializeField]
    private ProfileImageView _profileImageView;

    [SerializeField]
    private Text _userName;

    [SerializeField]
    private GameObject _isMasterAccount;

    [SerializeField]
    private GameObject _isActiveUser;

    [SerializeField]
    private GameObject _beginEditObject;

    [SerializeField]
    private GameObject _endEditObject;

    private UserListView _userListView;

    public Data.User User { get; private set; }

    private void Awake()
    {
        LoginManager.OnCurrentUserChanged += OnCurrentUserChanged;
        FriendManager.OnUserChangedColor += UpdateColor;
        // Any nickname update relabels the row from User.NickName, no matter which user was
        // renamed.
        LoginManager.OnUpdateNickName += LoginManager_OnUpdateNickName;
    }

    private void LoginManager_OnUpdateNickName()
    {
        _userName.text = User.NickName.ToUpper();
    }

    private void Start()
    {
        _editButton.onClick.AddListener(OnEditClick);
    }

    public void Init(Data.User user, UserListView userListView)
    {
        _userListView = userListView;
        // _userListView is assigned before activation, so an OnEnable triggered here can
        // subscribe. If the row is already active, this call does not subscribe it.
        gameObject.SetActive(true);

        User = user;
        _userName.text = User.NickName.ToUpper();

        // Only the row whose user is LoginManager.MasterUser shows the master marker.
        _isMasterAccount.SetActive(user == LoginManager.MasterUser);

        OnCurrentUserChanged();
        UpdateColor();
    }

    private void UpdateColor()
    {
        if (User != null)
        {
            _profileImageView.UpdateView(LoginManager.MasterUser.Settings.GetUserColor(User.DalviRelId));
        }
    }

    private void UserListView_OnBeginEditUser(UserListItem item)
    {
        // Every subscribed row receives this event. The named row shows its end-edit object and
        // all others return to the begin-edit object.
        BeginEdit(item == this);
    }

    public void SetAsActive (bool active) {
        _isActiveUser.SetActive(active);
    }

    private void OnEditClick()
    {
        // The click is passed to the list view, which decides the editing row and raises
        // OnBeginEditUser.
        _userListView.OnEditUser(this);
    }

    private void BeginEdit(bool value)
    {
        _beginEditObject.SetActive(!value);
        _endEditObject.SetActive(value);
    }

    private void OnCurrentUserChanged()
    {
        SetAsActive(User == LoginManager.CurrentUserData);
    }

    private void OnEnable()
    {
        // An enable before Init has no list view yet, so it skips subscribing.
        if(_userListView != null)
        {
            _userListView.OnBeginEditUser += UserListView_OnBeginEditUser;
        }
    }

    private void OnDisable()
    {
        if (_userListView != null)
        {
            _userListView.OnBeginEditUser -= UserListView_OnBeginEditUser;
        }
    }

    private void OnDestroy()
    {
        LoginManager.OnCurrentUserChanged -= OnCurrentUserChanged;
        FriendManager.OnUserChangedColor -= UpdateColor;
        LoginManager.OnUpdateNickName -= LoginManager_OnUpdateNickName;
    }
}
