/*
 * Lets the user choose their profile colour from the palette in ColorSettings. Awake clones the
 * template item once for every palette entry. ShowForUser reads the user's saved colour from the
 * master user's settings and refreshes every swatch. Clicks only change the pending selection.
 * Apply stores that selection, saves the master user through LoginManager, notifies FriendManager,
 * passes the colour to the caller's callback and hides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorPickerView : MonoBehaviour
{
    [SerializeField]
    private ColorSettings _colorSettings = null;

    [SerializeField]
    private ColorItemView _colorItemView = null;

    [SerializeField]
    private Button _closeButton = null;

    [SerializeField]
    private Button _applyButton = null;

    private Data.User _selectedUser;
    private Color _userColor;
    private Color _selectedColor;
    private Action<Color> _onUserChangeColor;
    private List<ColorItemView> _colorItemList = new List<ColorItemView>();

    private void Awake()
    {
        _closeButton.onClick.AddListener(() => { gameObject.SetActive(false); });
        _applyButton.onClick.AddListener(OnApplyClick);
        CreateColorItems();
    }

    /// <summary>
    /// On opening, the user's current colour is marked as selected. Every other colour that
    /// IsColorUsed reports as taken is disabled.
    /// </summary>
    public void ShowForUser(Data.User user, Action<Color> onUserChangeColor)
    {
        gameObject.SetActive(true);
        _onUserChangeColor = onUserChangeColor;
        _selectedUser = user;
        _userColor = LoginManager.MasterUser.Settings.GetUserColor(user.DalviRelId);
        _selectedColor = _userColor;
        foreach (var colorItem in _colorItemList)
        {
            // The user's own saved colour is forced to "not used", so its swatch stays clickable
            // even though it is assigned.
            bool used = colorItem.ItemColor == _userColor ? false : LoginManager.MasterUser.Settings.IsColorUsed(colorItem.ItemColor);
            colorItem.UpdateView(_userColor, used);
        }
    }

    private void CreateColorItems()
    {
        for (int i = 0; i < _colorSettings.ProfileColors.Count; i++)
        {
            // Clones go under the template's parent. The template itself is never initialised.
            // Initialize activates only the clones.
            var colorItem = Instantiate(_colorItemView, _colorItemView.transform.parent);
            var color = _colorSettings.ProfileColors[i];
            colorItem.Initialize(color, OnColorClick);
            _colorItemList.Add(colorItem);
        }
    }

    private void OnApplyClick()
    {
        LoginManager.MasterUser.Settings.SetUserColor(_selectedUser.DalviRelId, _selectedColor);
        LoginManager.UpdateUser(LoginManager.MasterUser);
        FriendManager.UserChangedColor();
        _onUserChangeColor?.Invoke(_selectedColor);

        gameObject.SetActive(false);
    }

    private void OnColorClick(Color color)
    {
        foreach (var colorItem in _colorItemList)
        {
            // "Used" is still judged against the saved colour, not the clicked one. For example,
            // after clicking colour B while A is saved, A stays selectable and B shows as
            // selected.
            bool used = colorItem.ItemColor == _userColor ? false : LoginManager.MasterUser.Settings.IsColorUsed(colorItem.ItemColor);
            colorItem.UpdateView(color, used);
        }
        _selectedColor = color;
    }
}
