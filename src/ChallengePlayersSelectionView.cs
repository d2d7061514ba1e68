/*
 * Lets the user fill a column of player dropdowns with guests or, when logged in, the logged-in
 * user and friends, and turns the filled dropdowns into ChallengePlayer entries. Slots fill in
 * order, because every dropdown after the first empty one is reset and locked. A user picked in
 * one dropdown is removed from the others and returns when deselected. A pool of unselected users
 * and a map from dropdown index to selected user track this. Users are matched everywhere by their
 * upper-cased nickname string.
 */
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Modified;
using System.Linq;
using Data.Event;
using UnityEngine.UI;

/// <summary>
/// In change any calculation of USER/NICKNAME are not allowed !!! To use magic string.
/// To change this, need to change all the places where it uses, otherwise, it changes in one place it breaks in other.
/// </summary>
public class ChallengePlayersSelectionView : MonoBehaviour
{
    [SerializeField] private ModifiedDropdown[] _playerDropdowns = null;
    [SerializeField] private Sprite _playerColorSprite = null;
    [SerializeField] private CommonChallengeButtonsState _buttonsState = null;

    private ChallengeUserColorSequence _userColors;

    private readonly List<User> _unselectedUsers = new List<User>();
    private readonly Dictionary<int, User> _selectedUsers = new Dictionary<int, User>();

    private void Awake()
    {
        for (int i = 0; i < _playerDropdowns.Length; i++)
        {
            var ddIdx = i;
            // Copies the loop index so that each listener keeps its own dropdown index instead of
            // the shared loop variable.
            _playerDropdowns[i].onValueChanged.AddListener((int val) => OnDropdownValueChanged(ddIdx, val));
        }
        Init();
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateNextButton());
    }

    public void Init()
    {
        _userColors = new ChallengeUserColorSequence(Resources.Load<ColorSettings>("Configs/ScriptableObjects/ColorSettings"));

        FillDropdowns();
        // Treating dropdown 0 as empty locks and resets every later dropdown, so setup starts with
        // only the first one open.
        OnDropdownValueChanged(0, 0);
    }

    public List<ChallengePlayer> GetPlayerList()
    {
        // Only dropdowns past option 0 count, and guests get a null PlayerUser. The short name is
        // the name's last character, so a guest name ending in 2 gives 2. For a matched user whose
        // name has a space, it is the first letters of the first two words, so USER ONE gives UO.
        return _playerDropdowns.Where(dd => dd.value > 0).Select(dd =>
        {
            var ddOption = dd.options.FirstOrDefault(op => op.text == dd.captionText.text);
            var playerName = ddOption.text;
            var shortName = playerName.Substring(playerName.Length - 1, 1);
            var playerColor = ddOption.color;
            var user = _selectedUsers.Values.FirstOrDefault((User u) => playerName == GetUserString(u));

            if (user != null)
            {
                var names = playerName.Split(' ');

                if (names.Length > 1)
                {
                    shortName = names[0].Substring(0, 1) + names[1].Substring(0, 1);
                }
            }

            return new ChallengePlayer { PlayerName = playerName, ShortName = shortName, PlayerColor = playerColor, PlayerUser =  user };
        }).ToList();
    }

    private void FillDropdowns()
    {
        var friendsData = new List<User>();

        if (LoginManager.IsUserLoggedIn)
        {
            // The master user comes first, so it follows the guest entry in every dropdown. With
            // no login, only the empty and guest options exist.
            friendsData.Add(LoginManager.MasterUser);
            friendsData.AddRange(FriendManager.FriendList);
        }

        _unselectedUsers.AddRange(friendsData);

        foreach (var user in friendsData)
        {
            // Colors come from the master user's settings, keyed by each user's DalviRelId.
            _userColors.SetUserWithColor(user.NickName, LoginManager.MasterUser.Settings.GetUserColor(user.DalviRelId));
        }

        for (int i = 0; i < _playerDropdowns.Length; i++)
        {
            _playerDropdowns[i].ClearOptions();
            // Option 0 is the not-selected entry, with no sprite and a default Color() whose
            // components are all zero.
            _playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(LocalizationManager.GetLocalizedString("ChallengesMisc_PlayerNotSelected"), null, new Color()));

            // Guest names carry the slot number, so each dropdown's guest is distinct and is never
            // removed from the other dropdowns.
            var guestName = $"{LocalizationManager.GetLocalizedString( "ChallengesMisc_Guest" )}{i + 1}";

            _playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(guestName, _playerColorSprite, _userColors.GetUserColor(guestName)));
            _playerDropdowns[i].AddOptions(friendsData.Select((User u) => new ModifiedDropdown.OptionData(GetUserString(u), _playerColorSprite, _userColors.GetUserColor(u.NickName))).ToList());
        }
    }

    private void OnDropdownValueChanged(int dropdownIdx, int val)
    {
        // Choosing option 0 dims the caption and locks every dropdown after this one. Any other
        // choice unlocks up to one past the first empty dropdown. Example with four dropdowns
        // where dropdown 0 is set: the first empty one is 1, so BlockDropdowns(2) leaves 0 and 1
        // usable and resets 2 and 3.
        if (val == 0)
        {
            _playerDropdowns[dropdownIdx].captionText.color = new Color(1f, 1f, 1f, 0.7f);
            BlockDropdowns(dropdownIdx + 1);
        }
        else
        {
            _playerDropdowns[dropdownIdx].captionText.color = Color.white;
            var zeroDD = _playerDropdowns.FirstOrDefault((ModifiedDropdown dd) => dd.value == 0);

            if (zeroDD != null)
            {
                var ddIdx = _playerDropdowns.ToList().IndexOf(zeroDD);
                BlockDropdowns(ddIdx + 1);
            }
        }

        UpdateDropdownValues(dropdownIdx, val);
        StartCoroutine(UpdateNextButton());
    }

    private IEnumerator UpdateNextButton()
    {
        // Waits for the end of the frame so the count sees the values the dropdowns settled on in
        // this frame. Only multiplayer requires two or more selections before enabling Next.
        yield return new WaitForEndOfFrame();

        if (CGameManager.instance.GameType == GAME_TYPE.MULTI_PLAYER)
        {
            var selectedPlayers = _playerDropdowns.Count(dd => dd.value > 0);
            _buttonsState.EnableNextButton(selectedPlayers >= 2);
        }
    }

    private void BlockDropdowns(int startIdx)
    {
        // Dropdowns at or past startIdx are reset to 0, disabled and drawn at half alpha; earlier
        // ones are enabled at full alpha.
        for (int i = _playerDropdowns.Length - 1; i >= 0; i--)
        {
            var isActive = i < startIdx;

            if (!isActive)
            {
                _playerDropdowns[i].value = 0;
            }

            _playerDropdowns[i].interactable = isActive;
            _playerDropdowns[i].GetComponent<CanvasGroup>().alpha = !isActive ? 0.5f : 1f;
        }
    }

    private void UpdateDropdownValues(int dropdownIdx, int val)
    {
        var changedDropdown = _playerDropdowns[dropdownIdx];
        // Reads the text of the dropdown's current value rather than the val argument.
        var selectedUserString = changedDropdown.options[changedDropdown.value].text;

        var selectedUser = _unselectedUsers.FirstOrDefault((User u) => selectedUserString == GetUserString(u));

        // Nothing changes if this slot already holds the same user.
        if (_selectedUsers.ContainsKey(dropdownIdx) && GetUserString(_selectedUsers[dropdownIdx]) == selectedUserString)
        {
            return;
        }

        // The slot's previous user, if any, goes back to the pool after the new user is taken out
        // of it.
        var prevSelectedUser = !_selectedUsers.ContainsKey(dropdownIdx) ? null : _selectedUsers[dropdownIdx];

        if (selectedUser != null)
        {
            _unselectedUsers.Remove(selectedUser);

            if (!_selectedUsers.ContainsKey(dropdownIdx))
            {
                _selectedUsers.Add(dropdownIdx, selectedUser);
            }
            else
            {
                _selectedUsers[dropdownIdx] = selectedUser;
            }
        }
        else
        {
            if (_selectedUsers.ContainsKey(dropdownIdx))
            {
                _selectedUsers.Remove(dropdownIdx);
            }
        }

        if (prevSelectedUser != null)
        {
            _unselectedUsers.Add(prevSelectedUser);
        }

        for (int i = 0; i < _playerDropdowns.Length; i++)
        {
            if (dropdownIdx == i)
            {
                continue;
            }

            // Only options past the guest (index above 1) are removed from the other dropdowns.
            // Removing an option shifts later indices, so each dropdown's current option is found
            // again and reassigned. Example: a dropdown showing option 4 gets value 3 when option
            // 3 is removed.
            if (_playerDropdowns[dropdownIdx].value > 1)
            {
                var optionToRemove = _playerDropdowns[i].options.FirstOrDefault((ModifiedDropdown.OptionData opt) => opt.text == selectedUserString);

                if (optionToRemove != null)
                {
                    var currentSelectedOption = _playerDropdowns[i].options[_playerDropdowns[i].value];

                    _playerDropdowns[i].options.Remove(optionToRemove);

                    var selectedOptionIdx = _playerDropdowns[i].options.IndexOf(currentSelectedOption);

                    if (selectedOptionIdx >= 0)
                    {
                        _playerDropdowns[i].value = selectedOptionIdx;
                    }
                }
            }

            // Any pool user missing from this dropdown is appended at the end, which restores a
            // user freed by a deselection.
            foreach (var u in _unselectedUsers)
            {
                var userString = GetUserString(u);
                var option = _playerDropdowns[i].options.FirstOrDefault((opt) => opt.text == userString);

                if (option == null)
                {
                    _playerDropdowns[i].options.Add(new ModifiedDropdown.OptionData(userString, _playerColorSprite, _userColors.GetUserColor(u.NickName)));
                }
            }
        }

        // Deselects the changed dropdown once the frame has ended.
        StartCoroutine(RemoveFocusFromDropdowns(dropdownIdx));
    }

    private IEnumerator RemoveFocusFromDropdowns(int ddIdx)
    {
        yield return new WaitForEndOfFrame();
        _playerDropdowns[ddIdx].OnDeselect(new BaseEventData(EventSystem.current));
    }

    private string GetUserString(User user)
    {
        // This upper-cased nickname serves as both the option text and the identity key, so
        // nicknames that differ only in case produce the same string.
        return $"{user.NickName.ToUpper()}";
    }
}
