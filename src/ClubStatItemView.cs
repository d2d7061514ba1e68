/*
 * Fills one club statistics row from a UserClub and two averages: it picks the type icon, sets the
 * type color, name, brand and model, and shows the averages. It appears and disappears only
 * through the Animator's Show flag.
 */
using RedBjorn.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ClubStatItemView : MonoBehaviour
{
    [SerializeField] private Image _clubColor;

    [SerializeField] private Image _driverImage;
    [SerializeField] private Image _hybridImage;
    [SerializeField] private Image _ironImage;
    [SerializeField] private Image _putterImage;

    [SerializeField] private Text _clubName;
    [SerializeField] private Text _clubModel;

    [SerializeField] private Text _carry;
    [SerializeField] private Text _total;
    
    [SerializeField] Animator _animator;

    #region Public API

    /// <summary>
    /// The averages are rounded to whole numbers by the F0 format, so 152.6 shows as 153. The color
    /// comes from Club.GetClubColorByType, keyed by the same type string that picks the icon.
    /// </summary>
    public void Init(UserClub clubData, float avgCarry, float avgTotal)
    {
        SetActiveClubIcon(clubData.ClubType);
        _clubColor.color = Club.GetClubColorByType(clubData.ClubType);
        _clubName.text = clubData.ClubName;
        _clubModel.text = $"{clubData.Brand} {clubData.Model}";
        _carry.text = avgCarry.ToString("F0");
        _total.text = avgTotal.ToString("F0");
    }

    public void Show()
    {
        // Show and Hide only set the Animator bool; any visible change is left to the Animator's
        // transitions.
        _animator.SetBool("Show", true);
    }

    public void Hide()
    {
        _animator.SetBool("Show", false);
    }

    #endregion

    #region Implementation

    private void SetActiveClubIcon(string clubType)
    {
        // All four icons are hidden first, so a known type leaves exactly one visible; an unlisted
        // type, or null, leaves none shown.
        HideAllImages();

        switch (clubType)
        {
            // Undefined is grouped with Driver and Wood, so a club typed Undefined still shows the
            // driver icon.
            case "Undefined":
            case "Driver":
            case "Wood":
                _driverImage.gameObject.SetActive(true);
                break;
            case "Hybrid":
                _hybridImage.gameObject.SetActive(true);
                break;
            case "Iron":
            case "Wedge":
            case "Sand Wedge":
                _ironImage.gameObject.SetActive(true);
                break;
            case "Putter":
                _putterImage.gameObject.SetActive(true);
                break;
        }
    }

    private void HideAllImages()
    {
        _driverImage.gameObject.SetActive(false);
        _hybridImage.gameObject.SetActive(false);
        _ironImage.gameObject.SetActive(false);
        _putterImage.gameObject.SetActive(false);
    }

    #endregion
}
