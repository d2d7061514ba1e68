/*
 * Shows one club's dispersion text over a background tinted with that club's colour. It then picks
 * dark or white text from the adapted colour index, so the label contrasts with the tint, and Show
 * toggles the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DispersionCirclesClubView : MonoBehaviour
{
    #region Fields

    [SerializeField] private Text _dispersionValue;
    [SerializeField] private Image _bottomImage;

    private readonly Color _darkColor = new Color(0.165f, 0.1765f, 0.192f);

    #endregion

    #region Public Methods
    
    public void Show(bool show) => gameObject.SetActive(show);

    public void UpdateDispersionValue(string dispersionStr, int colorIndex)
    {
        _dispersionValue.text = dispersionStr;
        _bottomImage.color = Club.GetClubColorByIndex(colorIndex);

        // The background uses the raw index, but the text colour is chosen from the adapted one.
        colorIndex = Club.GetAdaptedColorIndex(colorIndex);

        // Adapted indices outside 0–5 match no case, so the text keeps whatever colour it had
        // before.
        switch (colorIndex)
        {
            case 0:
            case 2:
            case 4:
                _dispersionValue.color = _darkColor;
                break;
            case 1:
            case 3:
            case 5:
                _dispersionValue.color = Color.white;
                break;
        }
    }

    #endregion
}
