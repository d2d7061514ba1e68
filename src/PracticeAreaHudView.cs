/*
 * Drives the practice area HUD: an Animator switches between a short and an extended layout, and
 * labels show the header, accuracy, hits, misses and target. Setup must run before the Show and
 * Hide methods, because it fetches the Animator they play. The settings button swaps between two
 * colour blocks to show whether a practice mode is on. Opening and closing the HUD goes through
 * the settings view, which owns shutting the game down.
 */
using DalviRelWrapper;
using UITD = MonoSingleton<UIData>;
using UnityEngine;
using UnityEngine.UI;

public class PracticeAreaHudView : MonoBehaviour
{
    [SerializeField] private Text HeaderLabel;
    [SerializeField] private Text AccuracyLabel;
    [SerializeField] private Text HitsLabel;
    [SerializeField] private Text MissesLabel;
    [SerializeField] private Text FieldNameLabel;
    [SerializeField] private Text DistanceLabel;
    [SerializeField] private MultipleImageButton SettingsButton;
    [SerializeField] private Button _closeButton;

    private Animator _animator;
    private PracticeAreaSettingsView _practiceAreaSettingsView;

    /// <summary>
    /// Animator state names; a mismatch with the controller's states leaves the HUD in its current
    /// layout.
    /// </summary>
    private string ShortViewState = "PGDisabled";
    private string ExtendedViewState = "PGEnabled";

    private ColorBlock _disabledButtonColors = new ColorBlock()
    {
        colorMultiplier = 1.0f,
        normalColor = new Color(0.7f, 0.7f, 0.7f, 1.0f),
        highlightedColor = new Color(0.549019623f, 0.7764706f, 0.007843138f),
        pressedColor = new Color(0.549019623f, 0.7764706f, 0.007843138f),
        disabledColor = new Color(0.7f, 0.7f, 0.7f, 1.0f),
    };

    /// <summary>
    /// Highlighted and pressed reuse the normal colour scaled by 0.8, so the active button darkens
    /// on hover and press.
    /// </summary>
    private ColorBlock _enabledButtonColors = new ColorBlock()
    {
        colorMultiplier = 1.0f,
        normalColor = new Color(0.549019623f, 0.7764706f, 0.007843138f),
        highlightedColor = new Color(0.549019623f, 0.7764706f, 0.007843138f) * 0.8f,
        pressedColor = new Color(0.549019623f, 0.7764706f, 0.007843138f) * 0.8f,
        disabledColor = new Color(0.7f, 0.7f, 0.7f, 1.0f),
    };
    
    /// <summary>
    /// The null checks let Setup be called again on each controller Setup without fetching the
    /// components again.
    /// </summary>
    public void Setup()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        if (_practiceAreaSettingsView == null)
        {
            _practiceAreaSettingsView = CGameManager.instance.UiHolder.PracticeAreaSettingsView;
        }
    }

    public void ShowLite()
    {
        ChangeButtonColorToInActive();
        _animator.Play(ShortViewState);
    }

    public void ShowExtended()
    {
        ChangeButtonColorToActive();
        _animator.Play(ExtendedViewState);

        AccuracyLabel.text = "-";
        HitsLabel.text = "-";
        MissesLabel.text = "-";
    }

    public void Hide()
    {
        _animator.Play(ShortViewState);
    }

    /// <summary>
    /// Delegates to the settings view, which hides its panels and shuts the controller down.
    /// </summary>
    public void CloseButtonClicked()
    {
        _practiceAreaSettingsView.ShutDownGame();
    }

    /// <summary>
    /// The membership check runs first, so a user without access sees the upgrade window with no
    /// title or text even when not logged in. Logged-out users get the login warning for 3 seconds.
    /// </summary>
    public void OpenSettings()
    {
        if (!MembershipManager.GetAccess(STSWMMSFeatureFlagType.Settings_PracticeGreen))
        {
            UITD.Singleton.UpgradeRequiredWindowData.Show(SettingsButton.gameObject, null, null, 3f);
        }
        else if (!LoginManager.IsUserLoggedIn)
        {
            UITD.Singleton.UpgradeRequiredWindowData.Show(SettingsButton.gameObject, "Practice_Warning", "Practice_MustLogIn", 3f);
        }
        else
        {
            _practiceAreaSettingsView.Show(true);
        }
    }

    public void SetHeader(string headerText)
    {
        HeaderLabel.SetLocalizedText(headerText);
    }

    public void UpdateStatistics(PerformanceData targetGreenPerfomanceData)
    {
        // Accuracy is a fraction shown as a whole percentage, e.g. 0.666 becomes 67.
        AccuracyLabel.text = string.Format("{0}", Mathf.RoundToInt(targetGreenPerfomanceData.Accuracy * 100));
        HitsLabel.text = string.Format("{0}", targetGreenPerfomanceData.Hits);
        MissesLabel.text = string.Format("{0}", targetGreenPerfomanceData.Misses);
    }

    public void UpdateTargetInfo(string fieldName, float fieldYardsDistance)
    {
        FieldNameLabel.text = string.Format("{0}", fieldName);
        // The distance goes through UnitsConverter and is rounded to whole units, followed by the
        // short unit name.
        DistanceLabel.text = string.Format("{0} {1}", Mathf.RoundToInt(UnitsConverter.Instance.GetDistance(fieldYardsDistance)), UnitsConverter.CurrentDistanceUnitsShort);
    }

    public void ChangeButtonColorToActive()
    {
        SettingsButton.colors = _enabledButtonColors;
    }

    private void ChangeButtonColorToInActive()
    {
        SettingsButton.colors = _disabledButtonColors;
    }

    /// <summary>
    /// Blocking disables both the settings and close buttons, so no mode change or shutdown can
    /// start while it is set.
    /// </summary>
    public void BlockButtons(bool block)
    {
        SettingsButton.SetDisabled(block);
        _closeButton.interactable = !block;
    }
}
