/*
 * Shows a popup that announces the next skills-assessment target and its distance and club. It
 * then waits for the player to choose what happens next. Create builds the popup from a Resources
 * prefab under the canvas tagged MainCanvas, and Show fills the labels, activates it and starts a
 * 10-second countdown. Each of the three buttons, or the countdown running out, hides the popup
 * and then calls one controller method: NextPoint, RedoPoint or RedoShot. The controller passed to
 * the latest Show call is the one those handlers use.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SkillsAssessmentNextTargetPopupView : MonoBehaviour
{
    [SerializeField]
    private Text _numberOfTargetLabel;
    [SerializeField]
    private Text _distanceLabel;
    [SerializeField]
    private Text _clubNameLabel;
    [SerializeField]
    private Text _timerLabel;
    [SerializeField]
    private Image _clubImage;
    [SerializeField]
    private Button _proceedButton;
    [SerializeField]
    private Button _redoPrevTargetButton;
    [SerializeField]
    private Button _returnToPrevShotButton;

    public const string PathToPrefab = "Prefabs/SkillsAssessment/SkillsAssessmentNextTargetPopup";
    private const int DefaultTimeInterval = 10;
    /// <summary>
    /// Set by each Show call; the handlers use it without a null check, so Show must run before any
    /// button or timer can fire.
    /// </summary>
    private ISkillsAssessmentGameType _controller;

    void Start()
    {
        _proceedButton.onClick.AddListener(OnProceedButtonClick);
        _redoPrevTargetButton.onClick.AddListener(OnRedoPrevTargetButtonClick);
        _returnToPrevShotButton.onClick.AddListener(OnReturnToPrevShotButtonClick);
    }

    /// <summary>
    /// Throws if the prefab is missing or lacks this component; it also expects a GameObject tagged
    /// MainCanvas to exist.
    /// </summary>
    public static SkillsAssessmentNextTargetPopupView Create()
    {
        GameObject prefab = Resources.Load<GameObject>(PathToPrefab);
        if (prefab == null) { throw new Exception("There is no prefab for path: " + PathToPrefab); }

        GameObject canvas = GameObject.FindGameObjectWithTag("MainCanvas");
        SkillsAssessmentNextTargetPopupView popup = UnityEngine.Object.Instantiate<GameObject>(prefab, canvas.transform).GetComponent<SkillsAssessmentNextTargetPopupView>();
        if (popup == null) { throw new Exception("SkillsAssessmentNextTargetPopupView not attached to created GameObject"); }
        return popup;
    }

    public void Show(ISkillsAssessmentGameType controller, SkillAssessmentTargetSetup setup, int targetNumber)
    {
        _controller = controller;
        // Stops a countdown left over from an earlier Show, so a reopened popup never runs two
        // timers.
        if (gameObject.activeInHierarchy) { StopAllCoroutines(); }
         _numberOfTargetLabel.SetLocalizedTextFormat("SkillsAssessment_NextUp", targetNumber);
        // The stored distance goes through UnitsConverter for display and is rounded to a whole
        // number.
        _distanceLabel.text = Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(setup.Distance)).ToString();
        _clubNameLabel.text = Club.GetLocalizedClubName(setup.ClubInfo.ClubName);
        _clubImage.sprite = Resources.Load<Sprite>("_Textures/clubs/" + Club.GetClubHighresSpriteName(setup.ClubInfo.ClubName));
        gameObject.SetActive(true);
        StartCoroutine(StartTimer());
    }

    private void Hide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private void OnProceedButtonClick()
    {
        AppLog.Log("SkillsAssessmentNextTargetPopupView OnProceedButtonClick()");
        // Hiding first stops the countdown so it cannot also call NextPoint, and if the controller
        // responds by calling Show again, the popup stays visible.
        Hide();
        _controller.NextPoint();
    }

    private void OnRedoPrevTargetButtonClick()
    {
        Hide();
        _controller.RedoPoint();
    }

    private void OnReturnToPrevShotButtonClick()
    {
        Hide();
        _controller.RedoShot();
    }

    private IEnumerator StartTimer()
    {
        var startTime = Time.time;
        float timePassed = 0;

        while (timePassed < DefaultTimeInterval)
        {
            timePassed = Time.time - startTime;
            // The remaining time is rounded by "F0", so 9.6 seconds left shows as ":10".
            _timerLabel.text = string.Format(":{0}", (DefaultTimeInterval - timePassed).ToString("F0"));
            yield return null;
        }
        // Advances automatically only if the popup is still active when the 10 seconds have
        // passed.
        if (gameObject.activeInHierarchy) { OnProceedButtonClick(); }
    }
}
