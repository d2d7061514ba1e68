using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club seen from above: the path line turned by the swing path, the face by the face to
/// path; a left-handed player's view is mirrored.
/// </summary>
public class ClubDataRightGraphicView : MonoBehaviour
{
    [SerializeField] private Image _clubImage;
    [SerializeField] private RectTransform _pathLine;
    [SerializeField] private RectTransform _faceLine;

    public void SetClub(ClubInfo club, bool isLefty)
    {
        _clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(club.ClubName));
        _clubImage.transform.localScale = new Vector3(isLefty ? -1f : 1f, 1f, 1f);
    }

    public void UpdateView(float swingPath, float faceToPath, bool isLefty)
    {
        float side = isLefty ? 1f : -1f;
        _pathLine.localEulerAngles = new Vector3(0f, 0f, side * swingPath);
        _faceLine.localEulerAngles = new Vector3(0f, 0f, side * (swingPath + faceToPath));
    }
}
