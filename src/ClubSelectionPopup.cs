/*
 * Drives the club picker popup. It fills three sets of ClubSelectionToggle: the fixed club list,
 * the compare slots and the signed-in user's first bag. It keeps the one selected toggle in step
 * with CGameManager's current club and colours toggles by the manager's tracer colour. Init must
 * run first, since it stores the ClubPopUpManager and subscribes UpdateView to its
 * OnClubWasChanged; UpdateView does nothing until then. A toggle click flows through
 * OnClubSelected to OnClubSelectedEvent and closes the popup, while the selection itself is
 * recomputed later in UpdateView from the game's current club.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;
using www.DalviRel.com;
using Utilities;


public class ClubSelectionPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject _popupPanel;
    [SerializeField]
    private GameObject _saPopupPanel;
    [SerializeField]
    private GameObject _bmPopupPanel;
    [SerializeField]
    private GameObject _wmPopupPanel;

    [SerializeField]
    private Button _compareButton;

    [SerializeField]
    private ClubSelectionToggle[] _clubToggles;
    [SerializeField]
    private ClubSelectionToggle[] _clubCompareToggles;

    [SerializeField]
    private UserClubSelectionItem[] _userBagClubItems;

    [SerializeField]
    private Toggle _clubMatrixTabToggle;
    [SerializeField]
    private GameObject _clubMatrixContent;

    [Header("Custom Bag")]
    [SerializeField]
    private Toggle _customBagToggle;
    [SerializeField]
    private GameObject _customBagContent;
    [SerializeField]
    private GameObject _userClubsContentPanel;
    [SerializeField]
    private GameObject _userBagEmptyPanel;

    /// <summary>
    /// Raised with the chosen club, or with Club.UndefinedClubInfo when the selected toggle is
    /// clicked again to deselect it.
    /// </summary>
    public Action<ClubInfo> OnClubSelectedEvent;

    private ClubPopUpManager _clubPopUpManager;
    /// <summary>
    /// The toggle matching the game's current club. It is set only in OnClubWasChanged and cleared
    /// by ResetToNewSession, and is null when no club is chosen.
    /// </summary>
    private ClubSelectionToggle _currentSelectedToggle;
    /// <summary>
    /// Stays false through Init's own tab setup, so restoring the saved tab does not write
    /// SelectedBag back.
    /// </summary>
    private bool _isInited = false;

    private void Awake()
    {
        _compareButton.onClick.AddListener(OnClubCompareButtonClick);
        _customBagToggle.onValueChanged.AddListener(OnCustomBagTabToggled);
    }

    private void OnEnable()
    {
        // A login since Init, or a bag synced since, changes what the bag tab offers.
        if (_clubPopUpManager != null)
            InitUserBagClubItems();
        // UpdateView returns at once until Init has run.
        UpdateView();
    }

    private void OnDestroy()
    {
        // Undoes the subscription made in Init; a popup that was never initialised has nothing to
        // remove.
        if (_clubPopUpManager == null)
            return;

        _clubPopUpManager.OnClubWasChanged -= UpdateView;
    }

    public void Show(bool show)
    {
        // Only one of the four panels, chosen by the game's rules type, is shown or hidden; the
        // popup's own object follows at the end.
        if (CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.SkillsAssessment)
            _saPopupPanel.SetActive(show);
        else if (CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.BagMapping)
            _bmPopupPanel.SetActive(show);
        else if (CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.WedgeMatrix)
            _wmPopupPanel.SetActive(show);
        else
        {
            _popupPanel.SetActive(show);
        }

        // Outside single player the bag tab is hidden and the club matrix forced on, with the off
        // state forwarded to the manager directly.
        if (CGameManager.instance.GameType != GAME_TYPE.SINGLE_PLAYER)
        {
            _clubMatrixTabToggle.isOn = true;
            _customBagToggle.isOn = false;
            OnCustomBagTabToggled(_customBagToggle.isOn);
            _customBagToggle.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _customBagToggle.transform.parent.gameObject.SetActive(true);
        }

        gameObject.SetActive(show);
    }

    public void Init(ClubPopUpManager clubManager)
    {
        _clubPopUpManager = clubManager;
        _clubPopUpManager.OnClubWasChanged += UpdateView;

        InitClubToggles();
        InitCompareClubToggles();
        // UpdateCompareButton later refines this with the used-club and free-slot checks.
        _compareButton.interactable = _currentSelectedToggle != null && CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.Practice;

        InitUserBagClubItems();

        // A stored SelectedBag above zero reopens the bag tab; signed-out users stay on the club
        // matrix with the bag tab disabled.
        bool isUserBag = false;
        if (LoginManager.IsUserLoggedIn)
        {
            isUserBag = LoginManager.CurrentUserData.Settings.IngameSettings.SelectedBag > 0;
        }
        else
        {
            _customBagToggle.interactable = false;
        }

        _clubMatrixTabToggle.isOn = !isUserBag;
        _customBagToggle.isOn = isUserBag;
        // Called explicitly because assigning isOn raises onValueChanged only when the value
        // changes, so the manager hears the state either way.
        OnCustomBagTabToggled(_customBagToggle.isOn);

        // Set last, so settings writes in OnCustomBagToggled are enabled only from here on.
        _isInited = true;
    }

    /// <summary>
    /// Clears fixed colours and selection on every toggle and empties every compare slot, leaving
    /// no current selection until the next club change.
    /// </summary>
    public void ResetToNewSession()
    {
        foreach (var toggle in _clubToggles)
        {
            toggle.UnfixColors();
            toggle.UnSelectButton();
        }

        foreach (var toggle in _clubCompareToggles)
        {
            toggle.UnfixColors();
            toggle.EnableCompareButton(false);
        }

        foreach (var item in _userBagClubItems)
        {
            item.ClubToggle.UnfixColors();
            item.ClubToggle.UnSelectButton();
        }

        _currentSelectedToggle = null;
    }
    public void UpdateView()
    {
        if (_clubPopUpManager == null)
            return;

        // Colours are worked out from the selection as it stood before OnClubWasChanged, the last
        // step, resyncs it.
        UpdateCompareButton();
        UpdateCompareToggles();
        UpdateTogglesColors();
        OnClubWasChanged();
    }

    private void InitClubToggles()
    {
        var clubInfos = Club.ClubInfoList;

        for (int i = 0; i < _clubToggles.Length; i++)
        {
            // Toggle i shows entry i of Club.ClubInfoList, so the list must hold at least as many
            // entries as there are toggles; ElementAt throws otherwise.
            _clubToggles[i].Init(clubInfos.ElementAt(i));
            _clubToggles[i].OnClubSelected = OnClubSelected;
            // Colour index 0 is the starting checkmark colour, the same one UnfixColors returns
            // to.
            _clubToggles[i].SetSelectionColor(Club.GetClubColorByIndex(0));
        }
    }

    private void InitCompareClubToggles()
    {
        foreach (var toggle in _clubCompareToggles)
        {
            // Compare slots start with an empty ClubInfo; UpdateCompareToggles gives them clubs.
            toggle.Init(new ClubInfo());
            toggle.OnClubSelected = OnClubSelected;
            toggle.SetSelectionColor(Club.GetClubColorByIndex(0));
        }
    }

    private void InitUserBagClubItems()
    {
        // Every item is hidden first, so items past the bag's club count, and all items when
        // signed out, stay hidden.
        foreach (var item in _userBagClubItems)
        {
            item.gameObject.SetActive(false);
        }

        if (LoginManager.IsUserLoggedIn)
        {
            _customBagToggle.interactable = true;
            var bags = DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id);
            // Only the first bag is used: the empty panel shows when there is no bag or it has no
            // clubs, and the club panel shows otherwise.
            _userClubsContentPanel.SetActive(bags.Count > 0 && bags[0].Clubs.Count > 0);
            _userBagEmptyPanel.SetActive(bags.Count == 0 || bags[0].Clubs.Count == 0);

            if (bags.Count > 0)
            {
                var bag = bags[0];
                var clubs = new List<UserClubInBag>(bag.Clubs);
                // Sorting a copy orders the clubs by UserClubInBag's own comparison without
                // touching the bag's list; item i then shows club i, so the bag must not hold more
                // clubs than there are items.
                clubs.Sort();
                for (int i = 0; i < clubs.Count; i++)
                {
                    // An item already showing this club keeps its toggle's colours as they are.
                    if (!_userBagClubItems[i].ClubInfo.Equals(clubs[i].Club.ClubInfo))
                        _userBagClubItems[i].Init(clubs[i].Club.ClubInfo);
                    _userBagClubItems[i].ClubToggle.OnClubSelected = OnClubSelected;
                    _userBagClubItems[i].ClubToggle.SetSelectionColor(Club.GetClubColorByIndex(0));
                    _userBagClubItems[i].gameObject.SetActive(true);
                }
            }
        }
    }

    private void UpdateCompareButton()
    {
        // Enabled only in Practice, with a selected club that the manager reports as used, and
        // while ClubCompareIdx is still below the number of compare name slots.
        _compareButton.interactable = CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.Practice 
            && _currentSelectedToggle != null && _clubPopUpManager.WasClubUsed(_currentSelectedToggle.ClubInfo) && _clubPopUpManager.ClubCompareIdx < _clubPopUpManager.CompareClubNames.Length;
    }

    private void UpdateCompareToggles()
    {
        var compareClubNames = _clubPopUpManager.CompareClubNames;
        for (int i = 0; i < _clubCompareToggles.Length; i++)
        {
            // ClubCompareIdx counts filled compare slots: slots below it are shown, and the rest
            // are cleared.
            if (_clubPopUpManager.ClubCompareIdx > i)
            {
                var compareClubName = compareClubNames[i];
                var clubNamesList = compareClubNames.ToList().GetRange(0, i + 1);
                // Numbering starts at 2 and counts earlier entries with the same name: for names
                // [A, A, B] the slots become A#2, A#3 and B#2.
                var clubNumber = clubNamesList.Count(s => s.Equals(compareClubName)) + 1;
                var clubInfo = Club.GetClubInfoByName(compareClubNames[i]);
                // The suffix goes on a copy built from the catalogue entry.
                var newClubInfo = new ClubInfo(clubInfo);
                newClubInfo.ClubName = $"{clubInfo.ClubName}#{clubNumber}";
                _clubCompareToggles[i].EnableCompareButton(true, newClubInfo, clubNumber);
            }
            else
            {
                _clubCompareToggles[i].EnableCompareButton(false);
            }
        }
    }

    private void UpdateTogglesColors()
    {
        // With no selection, the colours are left untouched.
        if (_currentSelectedToggle != null)
        {
            var colorIndex = Club.GetAdaptedColorIndex(_clubPopUpManager.GetClubTracerColorIndex(_currentSelectedToggle.ClubInfo));

            // A used club's toggle keeps the tracer colour on both images and is marked fixed, so
            // the bulk recolour below passes it by; unfixed toggles in all three sets take this
            // colour on their checkmark.
            if (_clubPopUpManager.WasClubUsed(_currentSelectedToggle.ClubInfo))
            {
                _currentSelectedToggle.FixColors(Club.GetClubColorByIndex(colorIndex), Club.GetClubColorByIndex(colorIndex));
            }

            _clubToggles.Where(toggle => !toggle.IsFixed).ForEach(toggle => toggle.SetSelectionColor(Club.GetClubColorByIndex(colorIndex)));
            _clubCompareToggles.Where(toggle => !toggle.IsFixed).ForEach(toggle => toggle.SetSelectionColor(Club.GetClubColorByIndex(colorIndex)));
            _userBagClubItems.Where(item => !item.ClubToggle.IsFixed).ForEach(item => item.ClubToggle.SetSelectionColor(Club.GetClubColorByIndex(colorIndex)));
        }
    }

    private void OnClubCompareButtonClick()
    {
        // The membership check comes first, so users without the compare module get the upgrade
        // prompt for three seconds even when no club is selected.
        if (!MembershipManager.GetAccess(DalviRelWrapper.STSWMMSFeatureFlagType.Module_ClubCompare))
        {
            MonoSingleton<UIData>.Singleton.UpgradeRequiredWindowData.Show(_compareButton.gameObject, null, null, 3f);
            return;
        }
        if (_currentSelectedToggle == null || CGameManager.instance.currentGameType != CGameManager.GAME_RULES_TYPE.Practice)
            return;

        _clubPopUpManager.OnClubCompareButtonClick(_currentSelectedToggle.ClubInfo.ClubName);
        // Refresh so the new compare slot and the button state show at once.
        UpdateView();
    }

    private void OnClubSelected(ClubSelectionToggle toggle)
    {
        // A null toggle means the selected one was clicked again, and it is reported below as
        // Club.UndefinedClubInfo.
        if (_currentSelectedToggle == toggle)
            return;

        UpdateCompareButton();
        // Send message after all changes happens;
        OnClubSelectedEvent?.Invoke(toggle != null ? toggle.ClubInfo : Club.UndefinedClubInfo);

        // The selection field is not changed here; it follows when the manager's club change
        // triggers UpdateView.
        Show(false);
    }

    private void OnClubWasChanged()
    {
        ClubInfo curClub = CGameManager.instance.GetCurrentClub();
        // Both the empty ClubInfo and the undefined one mean no club: the old toggle is
        // deselected, which also clears it from its group.
        if (curClub.Equals(new ClubInfo()) || curClub.Equals(Club.UndefinedClubInfo))
        {
            if (_currentSelectedToggle != null)
            {
                _currentSelectedToggle.SelectButton(false);
            }

            _currentSelectedToggle = null;
            return;
        }

        // Main club toggles are searched first and end the search; otherwise a compare slot and
        // then a bag item may match, and a bag item match replaces a compare match.
        var foundToggle = _clubToggles.FirstOrDefault(toggle => curClub.Equals(toggle.ClubInfo));
        if (foundToggle != null)
        {
            _currentSelectedToggle = foundToggle;
            // SelectButton(true) lets the toggle's group deselect whichever toggle it had active.
            _currentSelectedToggle.SelectButton(true);
            return;
        }

        var foundCompareToggle = _clubCompareToggles.FirstOrDefault(toggle => curClub.Equals(toggle.ClubInfo));
        if (foundCompareToggle != null)
        {
            _currentSelectedToggle = foundCompareToggle;
            _currentSelectedToggle.SelectButton(true);
        }

        var userClubItem = _userBagClubItems.FirstOrDefault(item => curClub.Equals(item.ClubInfo));
        if (userClubItem != null)
        {
            _currentSelectedToggle = userClubItem.ClubToggle;
            _currentSelectedToggle.SelectButton(true);
        }
    }

    public void OnCustomBagToggled(bool val)
    {
        _clubMatrixContent.SetActive(!val);
        _customBagContent.SetActive(val);

        // Content panels always follow the tab; the setting is written only after Init and for a
        // signed-in user, as 1 for the bag tab and 0 for the matrix, which Init reads back.
        if (!_isInited)
            return;

        if (LoginManager.IsUserLoggedIn)
            LoginManager.CurrentUserData.Settings.IngameSettings.SelectedBag = val ? 1 : 0;
    }

    private void OnCustomBagTabToggled(bool val)
    {
        // Handler for the bag tab's onValueChanged; it only forwards the state to the manager.
        _clubPopUpManager.OnCustomBagToggled(val); 
    }
}
