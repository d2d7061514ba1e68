/*
 * Runs the profile picker screen. Show(true) rebuilds the list: it removes the old items, then
 * adds the master user and each friend by cloning a template item. No items are added while there
 * is no current user. A click tries to activate the profile. On success, input is blocked for one
 * second and the screen closes. On failure it shows an offline error or opens the password view
 * with this screen as the caller. A PlayerPrefs flag, tied to a toggle, decides whether
 * ShowIfSelected opens the screen.
 */
using System.Collections.Generic;
using System.Collections;

using Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ProfileSelectionView : MonoBehaviour, IShowable
{
    private const int ProfileMaxItems = 8;
    private const string ShowProfileSelectionScreen = "ShowProfileSelectionScreen";
    private const float WaitTime = 1f;

    [SerializeField]
    private ScrollRect _profilesScrollRect;

    [SerializeField]
    private ProfileItemView _profileItemView;

    [SerializeField]
    private EnterPasswordView _enterPasswordView;

    [SerializeField]
    private Toggle _showThisScreen;

    [SerializeField]
    private GameObject _BGGameObject;

    [SerializeField]
    private GameObject _BlurEffectGameObject;

    [SerializeField]
    private GameObject _blockPanel;

    [SerializeField]
    private Button _addUserButton;

    [SerializeField]
    private UserListView _userListView;

    [SerializeField]
    private GameObject _notLoggedErrorText;

    private List<ProfileItemView> _currentProfiles = new List<ProfileItemView>();

    private string _activatedUserName = string.Empty;

    private void Awake()
    {
        // The default of 1 makes the screen show when no preference is stored yet.
        _showThisScreen.isOn = (PlayerPrefs.GetInt(ShowProfileSelectionScreen, 1) == 1);
        _showThisScreen.onValueChanged.AddListener(OnShowThisScreenPressed);
        _addUserButton.onClick.AddListener(OnAddUserClick);
    }

    private void OnAddUserClick()
    {
        Show(false);
        _userListView.AddUser(this);
    }

    private void OnShowThisScreenPressed(bool value)
    {
        PlayerPrefs.SetInt(ShowProfileSelectionScreen, value ? 1 : 0);
    }

    public void ShowIfSelected()
    {
        if (PlayerPrefs.GetInt(ShowProfileSelectionScreen, 1) == 1)
        {
            Show(true);
        }
    }

    public void Show(bool value)
    {
        // The error text is hidden on every show and hide.
        _notLoggedErrorText.SetActive(false);
        _BGGameObject.SetActive(value);
        _BlurEffectGameObject.SetActive(value);

        if (value)
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        ClearPreviousView();

        // With no current user the list stays empty, and the add button keeps its previous state.
        if(LoginManager.CurrentUserData == null)
        {
            return;
        }

        AddUserProfile(LoginManager.MasterUser);

        foreach (User friend in FriendManager.FriendList)
        {
            AddUserProfile(friend);
        }
    }

    private void AddUserProfile(User user)
    {
        // The add button is hidden before each item is added and shown again only while the count
        // stays below ProfileMaxItems. Example: the master user plus 6 friends gives 7 items, so
        // the button shows; the 8th item hides it.
        _addUserButton.gameObject.SetActive(false);
        ProfileItemView view = _profileItemView.CloneItself();
        view.Initialize(user);
        // The lambda captures this item, so each click handler knows its own profile.
        view.OnClick.AddListener(() => OnProfileClick(view));
        _currentProfiles.Add(view);
        if(_currentProfiles.Count < ProfileMaxItems)
        {
            // Moving the button to the last sibling keeps it after the item just cloned.
            _addUserButton.gameObject.transform.SetAsLastSibling();
            _addUserButton.gameObject.SetActive(true);
        }
    }

    private void ClearPreviousView()
    {
        if (_currentProfiles.Count > 0)
        {
            foreach (ProfileItemView view in _currentProfiles)
            {
                Destroy(view.gameObject);
            }

            _currentProfiles.Clear();
        }
    }

    private void OnProfileClick(ProfileItemView profile)
    {
        _notLoggedErrorText.SetActive(false);

        if (LoginManager.ActivateUser(profile.User.NickName))
        {
            StartCoroutine(WaitAndClose());
        }
        else
        {
            // When offline, a profile whose Gender and Dexterity are both null gets the error
            // instead of a password prompt.
            if(!LoginManager.IsInternetAvailable &&
                (profile.User.Gender == null && profile.User.Dexterity == null))
            {
                _notLoggedErrorText.SetActive(true);

                return;
            }
            _enterPasswordView.EnterPasswordFor(profile.User.NickName, this);
        }
    }

    private IEnumerator WaitAndClose()
    {
        _blockPanel.SetActive(true);
        // This delay uses scaled time, unlike the realtime wait in EnterPasswordView.
        yield return new WaitForSeconds(WaitTime);
        _blockPanel.SetActive(false);
        Show(false);
    }

    public void Show()
    {
        Show(true);
    }

    /// <summary>
    /// EnterPasswordView calls this through IShowable after a successful login.
    /// </summary>
    public void Hide()
    {
        Show(false);
    }

    private void OnDisable()
    {
        // Disabling only hides the background and blur. The list items stay until the next
        // Show(true).
        Show(false);
    }
}
