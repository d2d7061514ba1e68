using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club seen from the side: its head turned by the dynamic loft, the attack line by the angle
/// of attack; a left-handed player's view is mirrored.
/// </summary>
public class ClubDataLeftGraphicView : MonoBehaviour
{
    [SerializeField] private Image _clubImage;
    [SerializeField] private RectTransform _loftLine;
    [SerializeField] private RectTransform _attackLine;

    public void SetClub(ClubInfo club, bool isLefty)
    {
        _clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(club.ClubName));
        _clubImage.transform.localScale = new Vector3(isLefty ? -1f : 1f, 1f, 1f);
    }

    public void UpdateView(float dynamicLoft, float angleOfAttack, bool isLefty)
    {
        float side = isLefty ? -1f : 1f;
        _loftLine.localEulerAngles = new Vector3(0f, 0f, side * dynamicLoft);
        _attackLine.localEulerAngles = new Vector3(0f, 0f, side * angleOfAttack);
    }
}
