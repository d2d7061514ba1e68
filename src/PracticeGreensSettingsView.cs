/*
 * Drives the practice-greens settings panel. Setup wires the mode button and the two distance
 * dropdowns, Show restores the last field and distances from PlayerPrefs, and Apply reads the
 * toggles and distances back, saves them to PlayerPrefs and sends a PracticeGreenSettings to the
 * controller. One bool switches between a single-value distance slider and a min/max randomizer
 * range; it lives only in this instance and is never saved. Two tab toggles swap between the
 * settings panel and a performance panel, which is filled from the controller's list only for a
 * logged-in user. Setup must run before Apply or the performance tab, since both use the stored
 * controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PracticeGreensSettingsView : MonoBehaviour
{
    private IPracticeAreaController _controller;
    private const string SwitchToRandomizer = "PracticeGreens_SwitchToRandomizer";
    private const string SwitchToStandard = "PracticeGreens_SwitchToStandard";
    /// <summary>
    /// Apply writes and LoadLastUsedField reads these same PlayerPrefs keys, so renaming one makes
    /// saved values unreachable for existing players.
    /// </summary>
    private const string DistanceKey = "TargetGreensLastUsedDistanceSettings";

    private const string MinDistanceKey = "TargetGreensLastUsedMinDistanceSettings";
    private const string MaxDistanceKey = "TargetGreensLastUsedMaxDistanceSettings";
    private const string FieldComplexityKey = "TargetGreensFieldComplexitySettings";
    private const string SelectedFieldKey = "TargetGreensSelectedFieldSettings";
    /// <summary>
    /// Bounds given to both distance dropdowns in Setup; the 60 and 220 defaults serve both as the
    /// dropdowns' starting values and as the PlayerPrefs fallbacks when nothing was saved.
    /// </summary>
    private const int MinYardageValue = 10;
    private const int MaxYardageValue = 350;
    private const int DefaultMinDistance = 60;
    private const int DefaultMaxDistance = 220;
    
    [SerializeField] private PracticeAreaSettingsView _practiceArea;

    [Header("Top Toggles")]
    [SerializeField] private Toggle _settingsToggle;
    [SerializeField] private Toggle _performanceToggle;

    [Header("Field Complexity Toggles")]
    [SerializeField] private Toggle _easyTargetSizeToggle;
    [SerializeField] private Toggle _mediumTargetSizeToggle;
    [SerializeField] private Toggle _hardTargetSizeToggle;

    [Header("Easy Toggles")]
    [SerializeField] private Toggle _easy1Toggle;
    [SerializeField] private Toggle _easy2Toggle;
    [SerializeField] private Toggle _easy3Toggle;

    [Header("Medium Toggles")]
    [SerializeField] private Toggle _med1Toggle;
    [SerializeField] private Toggle _med2Toggle;
    [SerializeField] private Toggle _med3Toggle;

    [Header("Hard Toggles")]
    [SerializeField] private Toggle _hard1Toggle;
    [SerializeField] private Toggle _hard2Toggle;
    [SerializeField] private Toggle _hard3Toggle;

    [Header("Target Distance")]
    [SerializeField] private Button _switchModeButton;
    [SerializeField] private Text _switchModeButtonName;
    [SerializeField] private GameObject _distanceSliderContent;
    [SerializeField] private GameObject _randomizerContent;
    [SerializeField] private DistanceSelectionDropdown _minDistance;
    [SerializeField] private DistanceSelectionDropdown _maxDistance;
    [SerializeField] private DistanceSlider distanceSlider;

    [Header("Performance View")]
    [SerializeField] private GameObject _performanceContent;

    [SerializeField] private GameObject _settingsContent;

    [Header("Dialog")]
    [SerializeField] private GameObject _dialog;

    /// <summary>
    /// False in each new instance, so the panel opens in slider mode; OnSwitchModeButtonClick flips
    /// it and Apply reads it to choose between slider and range.
    /// </summary>
    private bool _isRandomizerActive;

    /// <summary>
    /// Adds a click listener on each call, so running it twice would make one click flip the mode
    /// twice and leave it unchanged.
    /// </summary>
    public void Setup(IPracticeAreaController controller)
    {
        _controller = controller;
        _switchModeButton.onClick.AddListener(OnSwitchModeButtonClick);
        _switchModeButtonName.SetLocalizedText(_isRandomizerActive ? SwitchToStandard : SwitchToRandomizer);
        _minDistance.Setup(DefaultMinDistance, MinYardageValue, MaxYardageValue);
        _maxDistance.Setup(DefaultMaxDistance, MinYardageValue, MaxYardageValue);
    }

    /// <summary>
    /// Forces the settings tab on and then restores saved selections; the performance panel is left
    /// as Hide set it.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        _settingsToggle.isOn = true;
        _settingsContent.SetActive(true);

        LoadLastUsedField();
    }

    private void LoadLastUsedField()
    {
        FieldComplexity fieldComplexityType = FieldComplexity.Easy;
        PracticeAreaFieldType targetFieldType = PracticeAreaFieldType.Easy1;
        try
        {
            // Enum.Parse throws ArgumentException when the stored string names no member of the
            // enum.
            targetFieldType = (PracticeAreaFieldType) Enum.Parse(typeof(PracticeAreaFieldType),
                PlayerPrefs.GetString(SelectedFieldKey, PracticeAreaFieldType.Easy1.ToString()));
            fieldComplexityType = (FieldComplexity) Enum.Parse(typeof(FieldComplexity),
                PlayerPrefs.GetString(FieldComplexityKey, FieldComplexity.Easy.ToString()));
        }
        // If PlayerPrefs has not this field settings
        catch(ArgumentException)
        {
            // The complexity value is only assigned after both parses succeed, so on failure the
            // Easy toggle is switched on and the exception propagates, leaving the field toggle
            // and distances unrestored.
            ChangeComplexityTooglesState(fieldComplexityType);
           throw new Exception("Target Greens, field loaded incorrectly from PlayerPrefs");
        }

        // Complexity and field are restored independently; if the stored field belongs to another
        // complexity its toggle still turns on, but GetCurrentFieldType reads only the group of
        // the active complexity.
        ChangeComplexityTooglesState(fieldComplexityType);
        switch (targetFieldType)
        {
            case PracticeAreaFieldType.Easy1: _easy1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Easy2: _easy2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Easy3: _easy3Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med1: _med1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med2: _med2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Med3: _med3Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard1: _hard1Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard2: _hard2Toggle.isOn = true;
                break;
            case PracticeAreaFieldType.Hard3: _hard3Toggle.isOn = true;
                break;
        }

        // All three distances are restored whatever the mode, with 150 as the slider fallback.
        distanceSlider.value = PlayerPrefs.GetFloat(DistanceKey, 150);
        _minDistance.Value = PlayerPrefs.GetFloat(MinDistanceKey, DefaultMinDistance);
        _maxDistance.Value = PlayerPrefs.GetFloat(MaxDistanceKey, DefaultMaxDistance);
    }

    private void ChangeComplexityTooglesState(FieldComplexity complexity)
    {
        switch (complexity)
        {
            case FieldComplexity.Easy: _easyTargetSizeToggle.isOn = true;
                break;
            case FieldComplexity.Medium: _mediumTargetSizeToggle.isOn = true;
                break;
            case FieldComplexity.Hard: _hardTargetSizeToggle.isOn = true;
                break;
        }
    }
    
    /// <summary>
    /// Turns off both panels as well as the root, so the next Show leaves only the settings panel
    /// visible.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        _settingsContent.SetActive(false);
        _performanceContent.SetActive(false);
    }
    
    public void Apply()
    {
        FieldComplexity fieldComplexityType = GetCurrentComplexity();
        PracticeAreaFieldType targetType = GetCurrentFieldType();
        // In slider mode min and max both take the slider value, e.g. 150 gives a fixed 150 to 150
        // range; in randomizer mode they come from the two dropdowns.
        float minDistance = !_isRandomizerActive ? distanceSlider.value : _minDistance.Value;
        float maxDistance = !_isRandomizerActive ? distanceSlider.value : _maxDistance.Value;
        // Every distance is saved regardless of mode, so switching modes later brings back both
        // the slider value and the range.
        PlayerPrefs.SetFloat(DistanceKey, distanceSlider.value);
        PlayerPrefs.SetFloat(MinDistanceKey, _minDistance.Value);
        PlayerPrefs.SetFloat(MaxDistanceKey, _maxDistance.Value);
        
        PlayerPrefs.SetString(FieldComplexityKey, fieldComplexityType.ToString());
        PlayerPrefs.SetString(SelectedFieldKey, targetType.ToString());

        // Min and Max are ordered here, so dropdowns set to 200 and 80 yield 80 to 200; with
        // metric units enabled both pass through ConvertToYards, otherwise they are sent as read.
        PracticeGreenSettings settings = new PracticeGreenSettings
        {
            FieldType = targetType,
            MinDistance = !UnitsConverter.Instance.IsMetricsEnabled
                ? Mathf.Min(minDistance, maxDistance)
                : UnitsConverter.Instance.ConvertToYards(Mathf.Min(minDistance, maxDistance)),
            MaxDistance = !UnitsConverter.Instance.IsMetricsEnabled
                ? Mathf.Max(minDistance, maxDistance)
                : UnitsConverter.Instance.ConvertToYards(Mathf.Max(minDistance, maxDistance)),
            IsRandomizerActive = _isRandomizerActive
        };
        _controller.ApplyPracticeGreensSettings(settings);
    }

    public void BackClicked()
    {
        _practiceArea.BackButtonClick();
    }

    /// <summary>
    /// Reads only the field group of the active complexity: the first toggle wins, then the second,
    /// and if neither is on the third is returned without being checked. With no complexity toggle
    /// on it falls back to Easy1.
    /// </summary>
    private PracticeAreaFieldType GetCurrentFieldType()
    {
        if (_easyTargetSizeToggle.isOn)
        {
            if (_easy1Toggle.isOn) return PracticeAreaFieldType.Easy1;
            else return _easy2Toggle.isOn ? PracticeAreaFieldType.Easy2 : PracticeAreaFieldType.Easy3;
        }
        if (_mediumTargetSizeToggle.isOn)
        {
            if (_med1Toggle.isOn) return PracticeAreaFieldType.Med1;
            return _med2Toggle.isOn ? PracticeAreaFieldType.Med2 :  PracticeAreaFieldType.Med3;
        }
        if (_hardTargetSizeToggle.isOn)
        {
            if (_hard1Toggle.isOn) return PracticeAreaFieldType.Hard1;
            return _hard2Toggle.isOn ? PracticeAreaFieldType.Hard2 : PracticeAreaFieldType.Hard3;
        }

        return PracticeAreaFieldType.Easy1;
    }

    /// <summary>
    /// Anything other than Easy or Medium being on is reported as Hard, including no complexity
    /// toggle on at all.
    /// </summary>
    private FieldComplexity GetCurrentComplexity()
    {
        if (_easyTargetSizeToggle.isOn)
            return FieldComplexity.Easy;
        return _mediumTargetSizeToggle.isOn
            ? FieldComplexity.Medium
            : FieldComplexity.Hard;
    }

    /// <summary>
    /// Shows exactly one of the slider and randomizer contents and labels the button with the mode
    /// the next click switches to.
    /// </summary>
    private void OnSwitchModeButtonClick()
    {
        _isRandomizerActive = !_isRandomizerActive;
        _distanceSliderContent.SetActive(!_isRandomizerActive);
        _randomizerContent.SetActive(_isRandomizerActive);
        _switchModeButtonName.SetLocalizedText(_isRandomizerActive ? SwitchToStandard : SwitchToRandomizer);
    }

    /// <summary>
    /// Acts only while the settings toggle is on, so a call after it turned off changes nothing.
    /// </summary>
    public void SettingsClicked()
    {
        if (_settingsToggle.isOn)
        {
            SetSettingsActive(true);
        }
    }

    public void PerformanceClicked()
    {
        if (_performanceToggle.isOn)
        {
            // For a logged-out user the performance toggle is on but neither panel changes, so the
            // settings panel stays visible.
            if (!LoginManager.IsUserLoggedIn)
            {
                return;
            }
            UpdatePerformance();
            SetSettingsActive(false);
        }
    }

    /// <summary>
    /// Shows one panel and hides the other, so this path never leaves both visible.
    /// </summary>
    private void SetSettingsActive(bool status)
    {
        _settingsContent.SetActive(status);
        _performanceContent.gameObject.SetActive(!status);
    }

    private void UpdatePerformance() 
    {
        // Fetched from the controller on each switch to the performance tab; nothing is cached
        // here.
        List<PerformanceData> performanceDataList = _controller.GetPerfomanceList();
        var performanceView = _performanceContent.GetComponent<PerformanceView>();
        // The heading fills the localized "Practice_Practice" format with the current day as
        // weekday name, short month and two-digit day in the current culture.
        performanceView.UpdatePerformance(performanceDataList,
            String.Format(LocalizationManager.GetLocalizedString("Practice_Practice"), DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo)));
    }
}
