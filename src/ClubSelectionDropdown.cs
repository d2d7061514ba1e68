/*
 * Shows the club picked from a shared ClubSelectionPanel and keeps that panel's button blocking in
 * step with it. OnDropdownClick points the panel's callback at this dropdown and opens the panel.
 * The panel calls OnClubSelected back, which updates the icon and name, stores ClubInfo and raises
 * the static OnValueChanged so every live dropdown hides its error. With BlockClubSelection set,
 * the previous club's button is re-enabled and the new one disabled, so dropdowns sharing a panel
 * cannot pick the same club.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClubSelectionDropdown : MonoBehaviour
{
	[SerializeField] private int _maxClubNameLength = 18;
	[SerializeField] private Color _clubSelectedBGColor;
	[SerializeField] private Color _clubUnselectedBGColor;
	[SerializeField] private Color _clubSelectedTextColor;
	[SerializeField] private Color _clubUnselectedTextColor;
	[SerializeField] private Image _clubSelectedIcon;
	[SerializeField] private Image _bgImage;
	[SerializeField] private Text _clubName;
	[SerializeField] private GameObject _error;
	[SerializeField] private ClubSelectionPanel _clubSelectionPanel;
	
	/// <summary>
	/// Static, so a selection in any dropdown clears the error on every dropdown; handlers are
	/// added in Start and removed when their dropdown is destroyed.
	/// </summary>
	private static Action OnValueChanged;
	/// <summary>
	/// Keeps the exact delegate added in Start so OnDestroy can remove that same instance; removing
	/// a newly built lambda would not match it.
	/// </summary>
	private Action _hideError;
	public ClubInfo ClubInfo { get; private set; }
	
	public bool BlockClubSelection;
	
	private void Start()
	{
		OnValueChanged += _hideError = () => ShowError(false);
	}
	
	private void OnDestroy()
	{
		OnValueChanged -= _hideError;
	}
	
	public void OnDropdownClick()
	{
		// Plain assignment replaces any earlier callback, so only the dropdown opened most
		// recently receives the panel's choice.
		_clubSelectionPanel.OnClubSelected = OnClubSelected;
		_clubSelectionPanel.gameObject.SetActive(true);
	}
	
	public void SetInteractable(bool enable)
	{
		_bgImage.color = enable ? _clubSelectedBGColor : _clubUnselectedBGColor;
		_clubName.color = enable ? _clubSelectedTextColor : _clubUnselectedTextColor;
		GetComponent<Image>().raycastTarget = enable;
		GetComponent<Button>().interactable = enable;
	}
	
	public void OnClubSelected(ClubInfo clubInfo)
	{
		// A default ClubInfo counts as no selection and is ignored, leaving the shown club and the
		// panel's blocking unchanged.
		if (clubInfo.Equals(default(ClubInfo)))
			return;
		
		// Read before ClubInfo is overwritten so that club's button can be unblocked below.
		ClubInfo prevClub = ClubInfo;

		_clubSelectedIcon.sprite = Resources.Load<Sprite>($"_Textures/clubs/{Club.GetClubHighresSpriteName(clubInfo.ClubName)}");
		_clubName.text = clubInfo.GetLimitedFullNameString(_maxClubNameLength);
		ClubInfo = clubInfo;
		
		OnValueChanged?.Invoke();
		
		if (BlockClubSelection)
		{
			// On the first selection prevClub is still default, so there is nothing to unblock.
			if (!prevClub.Equals(default(ClubInfo)))
				_clubSelectionPanel.BlockClubButton(prevClub, false);
			
			_clubSelectionPanel.BlockClubButton(ClubInfo, true);
		}
	}

	internal void ShowError(bool show)
	{
		if (_error != null)
			_error.SetActive(show);
	}
}
