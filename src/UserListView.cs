/*
 * Shows a scrolling list of users as cloned UserListItem rows, with the master user first and then
 * each friend, and offers add, edit, delete and log-out actions. _userItems maps each User to its
 * row; this prevents duplicate rows and drives the add button, which is hidden once 8 rows exist.
 * Show(true) builds the rows and listens for new friends, while Show(false), OnDisable and Reset
 * destroy every row and stop that listening. OnBeginEditUser reports which row is being edited, or
 * null when editing ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UserListView : MonoBehaviour
{
    [SerializeField]
    private Button _addNewUserButton;

    [SerializeField]
    private UserListItem _userListItem;

    [SerializeField]
    private EditUserDialogView _editUserDialog;

    [SerializeField]
    private AddUserDialogView _addUserDialog;

    [SerializeField]
    private DeleteUserView _deleteUserView;

    [SerializeField]
    private ScrollRect _userListScroll;

    /// <summary>
    /// Holds one row per User. CreateUserItem checks this map before cloning, so repeated
    /// UpdateView calls or add-friend events never create a second row for a user.
    /// </summary>
    private readonly Dictionary<User, UserListItem> _userItems = new Dictionary<User, UserListItem>();

    /// <summary>
    /// Set only when adding starts through AddUser. Once the friend is added, the list hides and
    /// this caller is shown again.
    /// </summary>
    private IShowable _caller;

    private ShowHideAnimationHelper _animationHelper;

    private const int MaximumUsersInList = 8;

    public event Action<UserListItem> OnBeginEditUser;

    private void Awake()
    {
        _animationHelper = GetComponent<ShowHideAnimationHelper>();
        // This subscription lasts from Awake until OnDestroy, apart from the one made in Show.
        FriendManager.OnAddFriend += FriendManager_OnAddNewFriend;
    }

    private void FriendManager_OnAddNewFriend(User user)
    {
        CreateUserItem(user);
    }

    private void Start()
    {
        UpdateAddUserButtonState();
        _addNewUserButton.onClick.AddListener(() => OnAddNewUserButtonClick());
        _editUserDialog.Init(this);
    }

    public void Show(bool show)
    {
        if (show)
        {
            if (_animationHelper != null)
            {
                _animationHelper.Show(true);
            }

            UpdateView();
            FriendManager.OnAddFriend += FriendManager_OnAddFriend;
        }
        else
        {
            Reset();
        }
    }

    private void FriendManager_OnAddFriend(User user)
    {
        CreateUserItem(user);
        if (_caller != null)
        {
            Show(false);
            _caller.Show();
        }
    }

    private void UpdateView()
    {
        CreateUserItem(LoginManager.MasterUser);
        foreach (User user in FriendManager.FriendList)
        {
            CreateUserItem(user);
        }
    }

    private void UpdateAddUserButtonState()
    {
        // The master user plus 7 friends gives 8 rows and hides the button; deleting one of them
        // brings the button back.
        _addNewUserButton.gameObject.SetActive(_userItems.Count < MaximumUsersInList);
    }

    private void OnAddNewUserButtonClick(IShowable caller = null)
    {
        _caller = caller;
        _addUserDialog.transform.SetAsLastSibling();
        _addUserDialog.ShowAddNewUser();
        StartCoroutine(WaitAnimationAndMoveScroll());
    }

    private IEnumerator WaitAnimationAndMoveScroll()
    {
        // Waits a quarter second of unscaled time, then sets the vertical scrollbar to 0. With
        // Unity's default bottom-to-top direction, 0 is the bottom of the list, where the add
        // dialog sits as the last sibling.
        yield return new WaitForSecondsRealtime(0.25f);
        _userListScroll.verticalScrollbar.value = 0;
    }

    public void OnEditUser(UserListItem userItem)
    {
        // Clicking the row whose user already has the dialog open closes the dialog and reports
        // null.
        if (_editUserDialog.gameObject.activeInHierarchy && userItem.User == _editUserDialog.User)
        {
            _editUserDialog.Hide();
            if (OnBeginEditUser != null)
            {
                OnBeginEditUser(null);
            }
            return;
        }

        // Moving the dialog last before reading the row's index means the index no longer counts
        // the dialog. Adding one then places the dialog directly below the clicked row, even if
        // the dialog was above the row before.
        _editUserDialog.transform.SetAsLastSibling();
        _editUserDialog.transform.SetSiblingIndex(userItem.transform.GetSiblingIndex() + 1);
        _editUserDialog.ShowForUser(userItem.User);
        
        if (OnBeginEditUser != null)
        {
            OnBeginEditUser(userItem);
        }
    }

    public void AddUser(IShowable caller)
    {
        Show(true);
        OnAddNewUserButtonClick(caller);
    }

    private void CreateUserItem(User user)
    {
        if (_userItems.ContainsKey(user))
        {
            return;
        }

        // Clones the template row under the template's own parent, so new rows join the same
        // container.
        UserListItem userItem =
            Instantiate(_userListItem, _userListItem.transform.parent);

        userItem.Init(user, this);

        _userItems.Add(user, userItem);
        UpdateAddUserButtonState();
    }

    public void DeleteUser(User user)
    {
        if (OnBeginEditUser != null)
        {
            OnBeginEditUser(null);
        }

        // Nothing is removed yet; deletion waits for the confirmation callback.
        _deleteUserView.Initialization(user.NickName, confirmed => OnAnswerDeleteUser(user, confirmed));
    }

    private void OnAnswerDeleteUser(User user, bool confirmed)
    {
        if (!confirmed)
        {
            return;
        }

        // The row is removed only in the success callback. On failure the error is logged and the
        // row stays.
        FriendManager.DeleteFriend(user, () =>
        {
            if (_userItems.ContainsKey(user))
            {
                // Unity's null check here covers a row whose object was already destroyed.
                if (_userItems[user].gameObject != null)
                    Destroy(_userItems[user].gameObject);
                _userItems.Remove(user);
                UpdateAddUserButtonState();
            }
        }, error => { Debug.LogError(error); });
    }

    public void LogOutUser(User user)
    {
        if (OnBeginEditUser != null)
        {
            OnBeginEditUser(null);
        }
        // Only reports null to listeners and hands the removal to LoginManager; the row itself is
        // not removed here.
        LoginManager.DeleteUser(user);
    }

    private void Reset()
    {
        // Unhooks the handler added in Show, so a hidden list no longer reacts to added friends by
        // hiding itself and reopening the caller.
        FriendManager.OnAddFriend -= FriendManager_OnAddFriend;
        _editUserDialog.Hide();
        _addUserDialog.Show(false);
        _animationHelper.Show(false);

        if (OnBeginEditUser != null)
        {
            OnBeginEditUser(null);
        }

        // Destroys every row, including the master user's; the next Show(true) rebuilds them
        // through UpdateView.
        foreach (UserListItem userItem in _userItems.Values)
        {
            Destroy(userItem.gameObject);
        }
        
        _userItems.Clear();
        UpdateAddUserButtonState();
    }

    private void OnDisable()
    {
        Reset();
    }

    private void OnDestroy()
    {
        // Removes only the Awake subscription; the one added in Show is removed in Reset.
        FriendManager.OnAddFriend -= FriendManager_OnAddNewFriend;
    }
}
