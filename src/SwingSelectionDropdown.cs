/*
 * A dropdown-style button that opens a SwingSelectionPanel and shows the swing type picked there.
 * OnDropdownClick points the panel's callback at this instance before showing the panel, so the
 * dropdown that opened it receives the choice. A choice updates the label, fill and color, and
 * clears the error on every subscribed dropdown. When BlockSwingSelection is set, it also disables
 * the chosen type's button on the panel and re-enables the one picked before.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwingSelectionDropdown: MonoBehaviour
{
    [SerializeField]
    private Color _selectedBGColor;
    [SerializeField]
    private Color _unselectedBGColor;
    [SerializeField]
    private Color _selectedTextColor;
    [SerializeField]
    private Color _unselectedTextColor;
    [SerializeField]
    private Image _bgImage;
    [SerializeField]
    private Text _itemName;
    [SerializeField]
    private Image _swingTypeFill;
    [SerializeField]
    private GameObject _error;

    public bool BlockSwingSelection;
    /// <summary>
    /// Null until the first selection.
    /// </summary>
    public SwingTypes? SwingType { get; private set; }
    /// <summary>
    /// Static and shared, so a selection in any dropdown clears errors on every dropdown that has
    /// run Start and is not yet destroyed.
    /// </summary>
    private static Action OnValueChanged;

    [SerializeField]
    private SwingSelectionPanel _selectionPanel;

    private void Start()
    {
        OnValueChanged += HideError;
    }

    private void OnDestroy()
    {
        OnValueChanged -= HideError;
    }

    private void HideError()
    {
        ShowError(false);
    }

    public void OnDropdownClick()
    {
        // Assigning, rather than adding, replaces the callback of any dropdown that opened the
        // panel earlier.
        _selectionPanel.OnSwingSelected = OnSwingSelected;
        _selectionPanel.gameObject.SetActive(true);
    }

    public void SetInteractable(bool enable)
    {
        _bgImage.color = enable ? _selectedBGColor : _unselectedBGColor;
        _itemName.color = enable ? _selectedTextColor : _unselectedTextColor;
        GetComponent<Image>().raycastTarget = enable;
        GetComponent<Button>().interactable = enable;
    }

    public void OnSwingSelected(SwingTypes swing)
    {
        var previousSwingType = SwingType;
        SwingType = swing;

        // Raised before the visuals update. It hides the error on every subscribed dropdown, this
        // one included.
        OnValueChanged?.Invoke();

        _itemName.text = SwingType.Value.GetSwingTypeString();
        // The fill grows with the enum value: 0 gives 0.25 and 3 gives 1.
        _swingTypeFill.fillAmount = ((int) SwingType.Value + 1) / 4f;
        _swingTypeFill.color = SwingType.Value.GetSwingTypeColor();

        if (BlockSwingSelection)
        {
            // On the first selection there is no earlier choice to unblock.
            if (previousSwingType.HasValue)
            {
                _selectionPanel.BlockSwingButton(previousSwingType.Value, false);
            }

            _selectionPanel.BlockSwingButton(SwingType.Value, true);
        }
    }

    internal void ShowError(bool show)
    {
        // The error object is optional; without one, ShowError does nothing.
        if (_error != null)
        {
            _error.SetActive(show);
        }
    }
}
