/*
 * Builds a club picker from the fixed club groups and, when a user is logged in, the clubs of the
 * first bag returned for that user. Start pairs each serialized button array with a ClubInfo list
 * and indexes each initialised button by UniqueId so BlockClubButton can enable or disable it.
 * Clicking a button hides the panel and then passes its club to OnClubSelected, which the opener
 * assigns beforehand. In the WedgeMatrix game type, wood, hybrid and iron buttons are disabled,
 * and user buttons outside the LW to PW60 range are disabled as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class ClubSelectionPanel : MonoBehaviour
{
	[SerializeField] private Toggle _clubMatrixToggle;
	[SerializeField] private Toggle _customBagToggle;
	
	[SerializeField] private ClubButton _undefinedClubButton;
	[SerializeField] private ClubButton[] _woodClubButtons;
	[SerializeField] private ClubButton[] _hybridClubButtons;
	[SerializeField] private ClubButton[] _ironClubButtons;
	[SerializeField] private ClubButton[] _wedgeClubButtons;
	[SerializeField] private ClubButton[] _userClubButtons;

	/// <summary>
	/// Assigned by whoever opens the panel; while it is null, a click only hides the panel.
	/// </summary>
	public Action<ClubInfo> OnClubSelected;
	/// <summary>
	/// Dictionary.Add throws on a repeated UniqueId, so the same club appearing in two lists makes
	/// Start fail.
	/// </summary>
	private readonly Dictionary<string, ClubButton> _allButtons = new Dictionary<string, ClubButton>();
	
	private void Start()
	{
		InitClubButtons(new[] { _undefinedClubButton }, new List<ClubInfo> { Club.UndefinedClubInfo });
		InitClubButtons(_woodClubButtons, Club.WoodInfos);
		InitClubButtons(_hybridClubButtons, Club.HybridInfos);
		InitClubButtons(_ironClubButtons, Club.IronInfos);
		InitClubButtons(_wedgeClubButtons, Club.WedgeInfos);

		if (LoginManager.IsUserLoggedIn)
		{
			var bags = DatabaseManager.GetUserBags(LoginManager.CurrentUserData.Id);
			// With no bags, the user buttons still go through InitClubButtons with an empty list,
			// so all of them are deinitialised and disabled.
			if (bags.Count > 0)
			{
				var clubInfos = bags[0].Clubs.Select(uc => uc.Club.ClubInfo).ToList();
				InitClubButtons(_userClubButtons, clubInfos);
			}
			else
				InitClubButtons(_userClubButtons, new List<ClubInfo>());
		}
		else
			_customBagToggle.interactable = false;

		if(CGameManager.instance.currentGameType == CGameManager.GAME_RULES_TYPE.WedgeMatrix)
		{
			SetWedgeMatrixMode();
		}

		_clubMatrixToggle.isOn = true;
	}

	private void InitClubButtons(ClubButton[] buttons, IReadOnlyCollection<ClubInfo> clubInfos)
	{
		for (int i = 0; i < buttons.Length; i++)
		{
			// Example: 5 buttons and 3 infos initialise buttons 0 to 2, while buttons 3 and 4 are
			// deinitialised and made non-interactable.
			if (i < clubInfos.Count)
			{
				ClubInfo info = clubInfos.ElementAt(i);
				
				_allButtons.Add(info.UniqueId, buttons[i]);
				buttons[i].Init(info);
				buttons[i].OnClick = ClubSelected;
			}
			else
			{
				buttons[i].Deinit();
				buttons[i].Interactable = false;
			}
		}
	}

	private void ClubSelected(ClubInfo clubInfo)
	{
		// Hiding happens before the callback, so a callback that reopens the panel is not undone.
		gameObject.SetActive(false);
		OnClubSelected?.Invoke(clubInfo);
	}
	
	public void BlockClubButton(ClubInfo clubInfo, bool block)
	{
		// A club with no indexed button is ignored.
		if (_allButtons.ContainsKey(clubInfo.UniqueId))
			_allButtons[clubInfo.UniqueId].Interactable = !block;
	}

	private void SetWedgeMatrixMode()
	{
		foreach (ClubButton wood in _woodClubButtons)
			wood.Interactable = false;

		foreach (ClubButton hybrid in _hybridClubButtons)
			hybrid.Interactable = false;

		foreach (ClubButton iron in _ironClubButtons)
			iron.Interactable = false;

		foreach(ClubButton user in _userClubButtons)
		{
			// Enum order comparison: only user clubs from LW through PW60 inclusive stay enabled.
			if(user.ClubInfo.ClubOrder < ClubOrder.LW || user.ClubInfo.ClubOrder > ClubOrder.PW60)
				user.Interactable = false;
		}
	}
}
