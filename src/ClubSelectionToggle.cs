/*
 * A single club button that acts as a radio-style toggle. It holds a ClubInfo, shows its localized
 * name, swaps checkmark and button colours between selected and unselected, and reports clicks
 * through OnClubSelected. Selection changes made with SelectButton are passed to a
 * ClubSelectionToggleGroup, which turns the previously active toggle off. Colours can be fixed so
 * that bulk recolouring skips the toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ClubSelectionToggle : MonoBehaviour
{
    public bool IsOn { get; private set; } = false;
    public bool IsFixed { get; private set; } = false;

    public ClubInfo ClubInfo { get; private set; }

    [SerializeField]
    private Text _clubName;

    [SerializeField]
    private Image _selectedImage;
    [SerializeField]
    private Image _unselectedImage;
    [SerializeField]
    private ClubSelectionToggleGroup _togleGroup;

    public Action<ClubSelectionToggle> OnClubSelected;

    private Button _button;
    private GameObject _circleObj;
    private Color _unselectedDefaultColor;

    #region Colors
    /// <summary>
    /// Serialized, so the inspector can override these selected colours; the unselected block below
    /// is fixed and has a clear normal colour.
    /// </summary>
    [SerializeField]
    private ColorBlock SelectedColorBlock = new ColorBlock()
    {
        colorMultiplier = 1,
        normalColor = new Color(0.7f, 0.7f, 0.7f, 0.5f),
        highlightedColor = new Color(0.957f, 0.957f, 0.957f, 0.47f),
        pressedColor = new Color(0.78f, 0.78f, 0.78f, 0.7f),
        disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
    };
    private readonly ColorBlock UnselectedColorBlock = new ColorBlock()
    {
        colorMultiplier = 1,
        normalColor = Color.clear,
        highlightedColor = new Color(0.957f, 0.957f, 0.957f, 0.47f),
        pressedColor = new Color(0.78f, 0.78f, 0.78f, 0.7f),
        disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
    };
    #endregion


    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor; it fills the
        // references from the Label and Background/Circle children by name.
        _clubName = transform.Find("Label").GetComponent<Text>();

        _selectedImage = transform.Find("Background").Find("Circle").Find("Checkmark").GetComponent<Image>();
        _unselectedImage = transform.Find("Background").Find("Circle").Find("Center").GetComponent<Image>();
    }

    /// <summary>
    /// May run again on the same toggle (a bag item given another club); its click listener is added once.
    /// </summary>
    public void Init(ClubInfo clubInfo)
    {
        ClubInfo = clubInfo;
        _clubName.text = Club.GetLocalizedClubName(ClubInfo.ClubName);

        _button = GetComponent<Button>();
        _button.onClick.RemoveListener(OnToggled);
        _button.onClick.AddListener(OnToggled);
        _circleObj = transform.Find("Background").Find("Circle").gameObject;

        IsFixed = false;
        // The unselected image colour at Init is what UnfixColors restores.
        _unselectedDefaultColor = _unselectedImage.color;
    }

    public void SetSelectionColor(Color color)
    {
        _selectedImage.color = color;
    }

    public void FixColors(Color selectedColor, Color unselectedColor)
    {
        _selectedImage.color = selectedColor;
        _unselectedImage.color = unselectedColor;
        // IsFixed makes the popup's colour updates skip this toggle until UnfixColors or Init.
        IsFixed = true;
    }

    public void UnfixColors()
    {
        _selectedImage.color = Club.GetClubColorByIndex(0);
        _unselectedImage.color = _unselectedDefaultColor;
        IsFixed = false;
    }

    public void EnableCompareButton(bool enable, ClubInfo clubInfo = new ClubInfo(), int compareNumber = 0)
    {
        // The default new ClubInfo() requires ClubInfo to be a value type; disabling hides the
        // circle, blocks clicks, blanks the label and resets ClubInfo to that empty value.
        _circleObj.SetActive(enable);
        _button.interactable = enable;
        ClubInfo = clubInfo;

        if (enable)
        {
            // A compare slot's name ends in "#n", which follows the localized club name.
            int hashIndex = ClubInfo.ClubName.IndexOf("#");
            // For example, A#2 shows as the localized A followed by #2.
            _clubName.text = hashIndex < 0 ? Club.GetLocalizedClubName(ClubInfo.ClubName)
                : Club.GetLocalizedClubName(ClubInfo.ClubName.Substring(0, hashIndex)) + ClubInfo.ClubName.Substring(hashIndex);
        }
        else
        {
            _clubName.text = string.Empty;
        }
    }

    public void SelectButton(bool select)
    {
        // An unchanged state returns early, which keeps the group from being notified twice.
        if (IsOn == select)
            return;

        _selectedImage.enabled = select;
        _button.colors = select ? SelectedColorBlock : UnselectedColorBlock;

        IsOn = select;
        _togleGroup.OnToggled(this, IsOn);
    }

    public void UnSelectButton()
    {
        // Unlike SelectButton, this does not notify the group, and it tolerates a toggle whose
        // Init has not set _button.
        _selectedImage.enabled = false;
        if (_button != null)
            _button.colors = UnselectedColorBlock;

        IsOn = false;
    }

    private void OnToggled()
    {
        // An unselected toggle reports itself; a selected one reports null, asking for
        // deselection.
        if (!IsOn)
        {
            OnClubSelected?.Invoke(this);
        }
        else if (IsOn)
        {
            OnClubSelected?.Invoke(null);
        }
    }
}
