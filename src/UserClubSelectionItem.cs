using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A club of the user's bag in the club selection popup: its toggle, brand and model.
/// </summary>
public class UserClubSelectionItem : MonoBehaviour
{
    public ClubSelectionToggle ClubToggle;
    [SerializeField] private Text _brandAndModel;

    public ClubInfo ClubInfo { get { return ClubToggle.ClubInfo; } }

    public void Init(ClubInfo clubInfo)
    {
        ClubToggle.Init(clubInfo);
        _brandAndModel.text = $"{clubInfo.ClubBrand} {clubInfo.ClubModel}".Trim();
    }
}
