/*
 * Shows one colour swatch in the picker. Initialize records the colour, activates the object,
 * paints the image and reports clicks with that colour. UpdateView shows the selected label when
 * the swatch matches the given colour, otherwise shows the used flag. It disables the button
 * whenever the colour is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ColorItemView : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    [SerializeField]
    private GameObject _selectedLabel;

    [SerializeField]
    private GameObject _usedLabel;

    [SerializeField]
    private Button _button;

    public Color ItemColor { get; private set; }

    public void Initialize(Color color, Action<Color> onClick)
    {
        ItemColor = color;

        gameObject.SetActive(true);
        _image.color = color;
        // Each Initialize call adds one more listener, so it is meant to be called once per
        // instance.
        _button.onClick.AddListener(() => { onClick?.Invoke(color); });
    }

    public void UpdateView(Color userColor, bool used)
    {
        _selectedLabel.SetActive(ItemColor == userColor);
        if (ItemColor == userColor)
        {
            _selectedLabel.SetActive(true);
            _usedLabel.SetActive(false);
        }
        else
        {
            _usedLabel.SetActive(used);
        }
        _button.interactable = !used;
    }
}
