/*
 * Settings panel for fairway mode, with three complexity tabs of three field toggles each, a
 * distance slider, and a pair of toggles that switch between settings and performance content.
 * Show restores the last field, complexity and distance from PlayerPrefs. GetSettings and Apply
 * read the toggles, save the same three keys back, and build a FairwaysSettings. Apply hands these
 * settings to the controller passed to Setup, so Setup must run before Apply or
 * PerformanceClicked.
 */
using System;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class FairwaysSettingsView : MonoBehaviour
{
	private const string DistanceKey = "FairwaysDistanceSettings";
	private const string FieldComplexityKey = "FairwaysFieldComplexitySettings";
	private const string SelectedFieldKey = "FairwaysSelectedFieldSettings";
	
	[SerializeField]
	private PracticeAreaSettingsView _practiceArea;
	
	[Header("Top Toggles")]
	[SerializeField]
	private Toggle _settingsToggle;
	[SerializeField]
	private Toggle _performanceToggle;

	[Header("Field Complexity Toggles")] 
	[SerializeField] 
	private Toggle _easyTabToggle;
	[SerializeField] 
	private Toggle _mediumTabToggle;
	[SerializeField] 
	private Toggle _hardTabToggle;

	[Header("Easy Toggles")]
	[SerializeField] 
	private Toggle _easy1Toggle;
	[SerializeField] 
	private Toggle _easy2Toggle;
	[SerializeField] 
	private Toggle _easy3Toggle;

	[Header("Medium Toggles")] 
	[SerializeField] 
	private Toggle _med1Toggle;
	[SerializeField] 
	private Toggle _med2Toggle;
	[SerializeField] 
	private Toggle _med3Toggle;

	[Header("Hard Toggles")] 
	[SerializeField] 
	private Toggle _hard1Toggle;
	[SerializeField] 
	private Toggle _hard2Toggle;
	[SerializeField] 
	private Toggle _hard3Toggle;

	[Header("Distance Slider")]
	[SerializeField]
	private DistanceSlider distanceSlider;
	
	[Header("Performance View")]
	[SerializeField]
	private GameObject _performanceContent;
	[SerializeField]
	private GameObject _settingsContent;
	
	[Header("Dialog")]
	[SerializeField]
	private GameObject _dialog;
	
	private IPracticeAreaController _controller;

	public void Setup(IPracticeAreaController controller)
	{
		_controller = controller;
	}

	public void Show()
	{
		gameObject.SetActive(true);

		_settingsToggle.isOn = true;
		_settingsContent.SetActive(true);
		LoadLastUsedField();
		UpdateDistanceSliderVisiblity();
	}

	public void UpdateDistanceSliderVisiblity()
	{
		// The slider appears only when field 1 or field 3 of the active tab is chosen; field 2 of
		// every tab hides it.
		var showSlider = (_easyTabToggle.isOn && (_easy1Toggle.isOn || _easy3Toggle.isOn)) 
		                 || (_mediumTabToggle.isOn && (_med1Toggle.isOn || _med3Toggle.isOn))
		                 || (_hardTabToggle.isOn && (_hard1Toggle.isOn || _hard3Toggle.isOn));
		// Toggles the slider's parent, so its whole container hides.
		distanceSlider.transform.parent.gameObject.SetActive(showSlider);
	}
	
	private void LoadLastUsedField()
	{
		var fieldComplexity = FieldComplexity.Easy;
		var practiceAreaFieldType = PracticeAreaFieldType.Easy1;

		// Enum.Parse throws ArgumentException for a stored name outside the enum. In either
		// failing parse, fieldComplexity is still Easy, so the Easy tab is selected before the
		// error is rethrown to the caller of Show. The field toggles are left as they were.
		try
		{
			practiceAreaFieldType = (PracticeAreaFieldType)Enum.Parse(typeof(PracticeAreaFieldType), PlayerPrefs.GetString(SelectedFieldKey, PracticeAreaFieldType.Easy1.ToString()));
			fieldComplexity = (FieldComplexity) Enum.Parse(typeof(FieldComplexity), PlayerPrefs.GetString(FieldComplexityKey, FieldComplexity.Easy.ToString()));
            // The saved distance is restored, 200 before any was saved.
            distanceSlider.value = PlayerPrefs.GetFloat(DistanceKey, 200.0f);
		}
		catch (ArgumentException)
		{
			ChangeComplexityTooglesState(fieldComplexity);
			throw new Exception("Target Greens, field loaded incorrectly from PlayerPrefs");
		}

		// The tab is selected first, then the saved field's toggle inside it.
		ChangeComplexityTooglesState(fieldComplexity);

		// Values not listed here leave every field toggle unchanged.
		switch (practiceAreaFieldType)
		{
			case PracticeAreaFieldType.Easy1:
				_easy1Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Easy2:
				_easy2Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Easy3:
				_easy3Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Med1:
				_med1Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Med2:
				_med2Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Med3:
				_med3Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Hard1:
				_hard1Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Hard2:
				_hard2Toggle.isOn = true;
				break;
			case PracticeAreaFieldType.Hard3:
				_hard3Toggle.isOn = true;
				break;
		}
	}

	private void ChangeComplexityTooglesState(FieldComplexity complexity)
	{
		switch (complexity)
		{
			case FieldComplexity.Easy:
				_easyTabToggle.isOn = true;
				break;
			case FieldComplexity.Medium:
				_mediumTabToggle.isOn = true;
				break;
			case FieldComplexity.Hard:
				_hardTabToggle.isOn = true;
				break;
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
		_settingsContent.SetActive(false);
		_performanceContent.SetActive(false);
	}

	/// <summary>
	/// Saves the same PlayerPrefs as Apply, but returns the settings instead of applying them.
	/// </summary>
	public FairwaysSettings GetSettings()
	{
		var complexity = GetCurrentComplexity();
		var fieldType = GetCurrentFieldType();
        var distance = distanceSlider.value;
		PlayerPrefs.SetFloat(DistanceKey, distance);
		PlayerPrefs.SetString(FieldComplexityKey, complexity.ToString());
		PlayerPrefs.SetString(SelectedFieldKey, fieldType.ToString());
		// The slider value is converted with ConvertToYards when metric units are on and kept as
		// is otherwise.
		FairwaysSettings settings = new FairwaysSettings()
		{
			FieldType = fieldType,
			Distance = !UnitsConverter.Instance.IsMetricsEnabled ? distance : UnitsConverter.Instance.ConvertToYards(distance),
		};
		return settings;
	}
	
	public void Apply()
	{
		var complexity = GetCurrentComplexity();
		var fieldType = GetCurrentFieldType();
        var distance = distanceSlider.value;
		PlayerPrefs.SetFloat(DistanceKey, distance);
		PlayerPrefs.SetString(FieldComplexityKey, complexity.ToString());
		PlayerPrefs.SetString(SelectedFieldKey, fieldType.ToString());
		FairwaysSettings settings = new FairwaysSettings()
		{
			FieldType = fieldType,
			Distance = !UnitsConverter.Instance.IsMetricsEnabled ? distance : UnitsConverter.Instance.ConvertToYards(distance),
		};
		// The controller, not this view, decides what applying the settings does.
		_controller.ApplyFairwaysSettings(settings);
	}
	
	public void BackClicked()
	{
		_practiceArea.BackButtonClick();
	}

	/// <summary>
	/// Within the active tab, field 1 wins over field 2, and field 3 is the fallback. With no tab
	/// on, the result is Easy1.
	/// </summary>
	private PracticeAreaFieldType GetCurrentFieldType()
	{
		if (_easyTabToggle.isOn)
		{
			return _easy1Toggle.isOn ? PracticeAreaFieldType.Easy1 : _easy2Toggle.isOn ? PracticeAreaFieldType.Easy2 : PracticeAreaFieldType.Easy3;
		}
		if (_mediumTabToggle.isOn)
		{
			return _med1Toggle.isOn ? PracticeAreaFieldType.Med1 : _med2Toggle.isOn ? PracticeAreaFieldType.Med2 : PracticeAreaFieldType.Med3;
		}
		if (_hardTabToggle.isOn)
		{
			return _hard1Toggle.isOn ? PracticeAreaFieldType.Hard1 : _hard2Toggle.isOn ? PracticeAreaFieldType.Hard2 : PracticeAreaFieldType.Hard3;
		}
		return PracticeAreaFieldType.Easy1;
	}

	private FieldComplexity GetCurrentComplexity()
	{
		// With neither Easy nor Medium on, the result is Hard, even when no tab is on.
		return _easyTabToggle.isOn ? FieldComplexity.Easy : _mediumTabToggle.isOn ? FieldComplexity.Medium : FieldComplexity.Hard;
	}
	
	public void SettingsClicked()
	{
		// Toggle callbacks fire on both on and off; only switching on acts.
		if (_settingsToggle.isOn)
		{
			SetSettingsActive(true);
		}
	}

	public void PerformanceClicked()
	{
		if (_performanceToggle.isOn)
		{
			// For a logged-out user the toggle turns on, but the content stays on settings.
			if (!LoginManager.IsUserLoggedIn)
			{
				return;
			}
			
			UpdatePerformance();
			SetSettingsActive(false);
		}
	}

	private void SetSettingsActive(bool status)
	{
		_settingsContent.SetActive(status);
		_performanceContent.gameObject.SetActive(!status);
	}

	private void UpdatePerformance()
	{
		var performanceItems = _controller.GetPerfomanceList();
		PerformanceView performanceView = _performanceContent.GetComponent<PerformanceView>();
		// The header is the localized "Practice_Practice" format filled with today's weekday,
		// short month and two-digit day, in the current culture.
		performanceView.UpdatePerformance(performanceItems, string.Format(LocalizationManager.GetLocalizedString("Practice_Practice"),
			DateTime.Now.ToString("dddd, MMM dd", LocalizationManager.CurrentCultureInfo)));
	}
}
