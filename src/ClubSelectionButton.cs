/*
 * Fills a club selection button from a ClubInfo. SetClub derives a display name and shows either
 * the club icon or the no-icon placeholder. It tints the optional button and stroke circle green
 * for a recognized club and blue otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClubSelectionButton : MonoBehaviour
{
	[SerializeField]
	private Image _clubIcon;

	[SerializeField]
	private GameObject _clubNoneIcon;

	[SerializeField]
	private Text _clubName;

	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _strokeCircle;

	private ColorBlock _greenColorBlock = new ColorBlock
	{
		colorMultiplier = 1f,
		normalColor = new Color32(0, 196, 66, 116),
		highlightedColor = new Color32(128, 255, 0, 150),
		pressedColor = new Color32(0, 158, 53, 190),
		disabledColor = new Color32(200, 200, 200, 128)
	};

	private readonly ColorBlock _blueColorBlock = new ColorBlock
	{
		colorMultiplier = 1f,
		normalColor = new Color32(0, 92, 119, 155),
		highlightedColor = new Color32(0, 149, 193, 195),
		pressedColor = new Color32(0, 68, 66, 222),
		disabledColor = new Color32(200, 200, 200, 128)
	};

	public void SetClub(ClubInfo club)
	{
		// Only the part before the first '#' is used for the icon and localization lookups; the
		// '#' and everything after it is appended unchanged, so "X#2" shows as the localized name
		// of "X" followed by "#2".
		int hashIndex = club.ClubName.IndexOf("#");
		string clubName = club.ClubName;
		if (hashIndex >= 0)
		{
			clubName = club.ClubName.Substring(0, hashIndex);
		}
		Club.ClubIconType iconType = Club.GetIconType(clubName);
		_clubName.ResetLocalization();
		string displayName = Club.GetLocalizedClubName(clubName) + ((hashIndex < 0) ? string.Empty : club.ClubName.Substring(hashIndex));
		// An undefined icon type replaces the whole name, suffix included, with the localized
		// undefined label.
		_clubName.text = ((iconType == Club.ClubIconType.Undefined) ? LocalizationManager.GetLocalizedString("ClubSelection_Undefined") : displayName);
		if (iconType != Club.ClubIconType.Undefined)
		{
			_clubIcon.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(clubName));
			_clubNoneIcon.SetActive(false);
			_clubIcon.gameObject.SetActive(true);
			if (_button != null)
			{
				_button.colors = _greenColorBlock;
			}
			if (_strokeCircle != null)
			{
				// The stroke takes the green highlighted color at full opacity rather than its
				// alpha of 150.
				_strokeCircle.color = new Color(_greenColorBlock.highlightedColor.r, _greenColorBlock.highlightedColor.g, _greenColorBlock.highlightedColor.b, 1f);
			}
		}
		else
		{
			_clubNoneIcon.SetActive(true);
			_clubIcon.gameObject.SetActive(false);
			if (_button != null)
			{
				_button.colors = _blueColorBlock;
			}
			if (_strokeCircle != null)
			{
				_strokeCircle.color = Color.white;
			}
		}
	}
}
