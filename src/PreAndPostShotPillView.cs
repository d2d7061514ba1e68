/*
 * Colored pill that shows one distance value in a layout chosen by the game rules. Setup selects a
 * display routine for closest-to-pin, bullseye or long drive, and Display activates the object and
 * runs that routine. Each routine leaves exactly one of four text groups active, sets the
 * background color and writes the text.
 */
using DalviRelWrapper;
using UnityEngine;
using UnityEngine.UI;

public class PreAndPostShotPillView : MonoBehaviour
{
    [SerializeField] private Image _bgImage;

    [SerializeField] private Color _preShotColor = new Color(0, 0.6705883f, 1, 1);
    [SerializeField] private Color _postShotColor = new Color(0, 0, 0, 0.6784314f);
    [SerializeField] private Color _disqualifiedShotColor = new Color32(255, 0, 0, 185);

    [SerializeField] private PillGroup _distanceToPinGroup;
    [SerializeField] private PillGroup _hitDistanceGroup;
    [SerializeField] private PillGroup _distanceToPinFeetGroup;
    [SerializeField] private PillGroup _disqualifiedGroup;

    private System.Action<bool, int> DisplayAction;

    /// <summary>
    /// Other rule types leave DisplayAction unchanged, and Display relies on Setup having assigned
    /// it.
    /// </summary>
    public void Setup(CGameManager.GAME_RULES_TYPE rulesType)
    {
        switch (rulesType)
        {
            case CGameManager.GAME_RULES_TYPE.ClosestToPin:
                DisplayAction = DisplayForCTP;
                break;
            case CGameManager.GAME_RULES_TYPE.Bullseye:
                DisplayAction = DisplayForTP;
                break;
            case CGameManager.GAME_RULES_TYPE.LongDrive:
                DisplayAction = DisplayForLD;
                break;
        }
    }

    public void Display(bool isPreShot, int distance)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        DisplayAction.Invoke(isPreShot, distance);
    }

    /// <summary>
    /// Before the shot the plain distance is shown; after it, the value is read as inches and shown
    /// as feet and inches.
    /// </summary>
    private void DisplayForCTP(bool isPreShot, int distance)
    {
        if (isPreShot)
        {
            SetActiveOnly(_distanceToPinGroup);
            _bgImage.color = _preShotColor;
            _distanceToPinGroup.Distance.text = distance.ToString();
        }
        else
        {
            SetActiveOnly(_distanceToPinFeetGroup);
            _bgImage.color = _postShotColor;
            _distanceToPinFeetGroup.Distance.text = GetFeetString(distance);
        }
    }

    private void DisplayForTP(bool isPreShot, int distance)
    {
        SetActiveOnly(_distanceToPinGroup);
        _bgImage.color = isPreShot ? _preShotColor : _postShotColor;
        _distanceToPinGroup.Distance.text = distance.ToString();
    }

    /// <summary>
    /// A distance of 0 or less shows the disqualified group with no number.
    /// </summary>
    private void DisplayForLD(bool isPreShot, int distance)
    {
        if (distance > 0)
        {
            SetActiveOnly(_hitDistanceGroup);
            _hitDistanceGroup.Distance.text = distance.ToString();
            _bgImage.color = _postShotColor;
        }
        else
        {
            SetActiveOnly(_disqualifiedGroup);
            _bgImage.color = _disqualifiedShotColor;
        }
    }

    /// <summary>
    /// Integer division splits inches into feet and remainder: 75 gives 6 feet and 3 inches, shown
    /// as 6'3".
    /// </summary>
    private string GetFeetString(int inches)
    {
        var feet = inches / 12;
        var restInches = inches - feet * 12;

        return string.Format("{0}'{1}\"", feet, restInches);
    }

    /// <summary>
    /// Groups are matched by reference, so only the passed group ends up active.
    /// </summary>
    private void SetActiveOnly(PillGroup pillGroup)
    {
        SetActiveGameObject(_distanceToPinGroup.GroupObject, _distanceToPinGroup == pillGroup);
        SetActiveGameObject(_hitDistanceGroup.GroupObject, _hitDistanceGroup == pillGroup);
        SetActiveGameObject(_distanceToPinFeetGroup.GroupObject, _distanceToPinFeetGroup == pillGroup);
        SetActiveGameObject(_disqualifiedGroup.GroupObject, _disqualifiedGroup == pillGroup);
    }

    /// <summary>
    /// SetActive is called only when the state actually changes.
    /// </summary>
    private void SetActiveGameObject(GameObject go, bool isActive)
    {
        if (go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    [System.Serializable]
    private class PillGroup
    {
        public GameObject GroupObject;
        public Text Distance;
    }
}
