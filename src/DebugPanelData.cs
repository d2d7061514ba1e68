/*
 * Drives a developer debug panel in Unity. It wires UI buttons to handlers, shows device and local
 * shot counters, edits a membership data record and its feature-flag toggles, fires random test
 * shots and keeps emulator file paths. Show and Hide switch the panel and the _isHidden flag.
 * Update refreshes the counters each frame while the panel is active, and it listens for the A and
 * E shortcut keys outside the MainNew scene. SetMMSDataValues copies a record into the toggles and
 * inputs, SaveMMSFromPanelTo copies them back, and the save handlers serialize the record into
 * PlayerPrefs. Every handler reaches its controls through Ui, so Ui must be assigned before
 * SignOnEvents runs.
 */
using System;
using CRF.MenuManagement;
using CRF.MenuManagement.Views;
using Newtonsoft.Json.Linq;
using Security;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
[Serializable]
public class DebugPanelData
{
    /// <summary>
    /// Each member's name, turned into a string, is the JSON key under which one test-shot range
    /// bound is stored. Renaming a member changes its key, and values saved under the old name are
    /// no longer found.
    /// </summary>
    private enum DebugPanelSavingKeys
    {
        MinShotSpeed,
        MaxShotSpeed,
        MinHorizontalAngle,
        MaxHorizontalAngle,
        MinLaunchAngle,
        MaxLaunchAngle,
        MinSideSpin,
        MaxSideSpin,
        MinBackSpin,
        MaxBackSpin
    }

    /// <summary>
    /// Makes OnMMSServerChanged swallow the first event after each Show. Show sets it back to true,
    /// and that first call clears it.
    /// </summary>
    private bool _ignorePopupListEvent = true;
    /// <summary>
    /// Holds the test-shot range bounds as name/value pairs. LoadSavedSettings fills it,
    /// PackSetting edits it and SaveSettings persists it as a single string.
    /// </summary>
    private JSONObject _savedSettings = new JSONObject();
    public DebugPanelUI Ui;
    /// <summary>
    /// Set by Hide and cleared by Show. UpdateValues checks it and skips refreshing while the panel
    /// is hidden.
    /// </summary>
    private bool _isHidden;
    /// <summary>
    /// Working membership record. UpdateLocalMMSData copies device data into it, and SaveChanges
    /// serializes it under the "MMSData" key.
    /// </summary>
    public MMSDataStructForInspector MMSDataStruct;
    /// <summary>
    /// Second record, edited only by Save As Default and Load Default and stored under
    /// "DefaultMMSData".
    /// </summary>
    public MMSDataStructForInspector DefaultMMSDataStruct;
    /// <summary>
    /// Read only when SetMMSDataValues sets the override toggle. SaveChanges stores the toggle's
    /// state in PlayerPrefs but leaves this field as it was.
    /// </summary>
    public bool OverrideMMSData = false;

    /// <summary>
    /// PlayerPrefs key under which the whole _savedSettings JSON string is stored.
    /// </summary>
    private const string SettingsKey = "DebugPanelSettings";

    /// <summary>
    /// Meant to be called once per frame by the owner of this object, since the class itself does
    /// not derive from MonoBehaviour.
    /// </summary>
    public void Update()
    {
        // Counters refresh only while the panel GameObject is active, so a closed panel costs
        // nothing per frame.
        if (Ui.Panel.activeSelf)
        {
            UpdateValues();
        }

        // In the MainNew scene the method returns here, so the A and E shortcuts do nothing there.
        // The counter refresh above has already run.
        if (SceneManager.GetActiveScene().name.Equals("MainNew"))
        {
            return;
        }

        // Letters typed into an input field are text, not shortcuts.
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        if (selected != null && selected.GetComponent<InputField>() != null && selected.GetComponent<InputField>().isFocused)
        {
            return;
        }

        // GetKeyDown is true only in the frame the key goes down, so holding A fires one shot, not
        // one per frame.
        if (Input.GetKeyDown(KeyCode.A))
        {
            OnMakeShotButtonClick();
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            EmulateShots();
        }
    }

    private void EmulateShots()
    {
        ShotsEmulatorController.EmulateShots();
    }

    /// <summary>
    /// Call this only once. Each call adds every handler to its button again, so a second call
    /// would run each click twice. A second call would also append the language options to the
    /// dropdown a second time. Any button left unassigned in Ui is skipped without an error.
    /// </summary>
    public void SignOnEvents()
    {
        if (Ui.ShowButton != null) Ui.ShowButton.onClick.AddListener(OnShowButtonClicked);
        if (Ui.CloseButton != null) Ui.CloseButton.onClick.AddListener(OnHideButtonClicked);
        if (Ui.SaveChangesButton != null) Ui.SaveChangesButton.onClick.AddListener(OnSaveChangesClick);
        if (Ui.SaveAsDefaultButton != null) Ui.SaveAsDefaultButton.onClick.AddListener(OnSaveAsDefaultClick);
        if (Ui.LoadDefaultButton != null) Ui.LoadDefaultButton.onClick.AddListener(OnLoadDefaultClick);
        if (Ui.SendCurrentLogsButton != null) Ui.SendCurrentLogsButton.onClick.AddListener(OnSendCurrentLogsClick);
        if (Ui.SendPrevLogsButton != null) Ui.SendPrevLogsButton.onClick.AddListener(OnSendPreviousLogsClick);
        if (Ui.ArmBoxButton != null) Ui.ArmBoxButton.onClick.AddListener(OnArmBoxButtonClick);
        if (Ui.DisarmBoxButton != null) Ui.DisarmBoxButton.onClick.AddListener(OnDisarmBoxButtonClick);
        if (Ui.MakeShotButton != null) Ui.MakeShotButton.onClick.AddListener(OnMakeShotButtonClick);
        if (Ui.ConnectToButton != null) Ui.ConnectToButton.onClick.AddListener(OnConnectToButtonClick);
        if (Ui.ForceDirectModeButton != null) Ui.ForceDirectModeButton.onClick.AddListener(OnForceDirectModeButtonClick);
        if (Ui.ForceNetworkModeButton != null) Ui.ForceNetworkModeButton.onClick.AddListener(OnForceNetworkModeButtonClick);
        if (Ui.LeftHandButton != null) Ui.LeftHandButton.onClick.AddListener(OnLeftHandButtonClick);
        if (Ui.RightHandButton != null) Ui.RightHandButton.onClick.AddListener(OnRightHandButtonClick);
        if (Ui.SaveEmulatorButton != null) Ui.SaveEmulatorButton.onClick.AddListener(OnSaveEmulatorClicked);
        if (Ui.ResetEmulatorButton != null) Ui.ResetEmulatorButton.onClick.AddListener(OnResetEmulatorClicked);
        if (Ui.EmulateShotsEventListener != null) Ui.EmulateShotsEventListener.onClick.AddListener(OnEmulateShotsClick);
        if (Ui.UpdateMMSButton != null) Ui.UpdateMMSButton.onClick.AddListener(OnUpdateMMSButtonClick);
        if (Ui.SetModePuttingButton != null) Ui.SetModePuttingButton.onClick.AddListener(OnSetModePuttingClick);
        if (Ui.SetModeNormalButton != null) Ui.SetModeNormalButton.onClick.AddListener(OnSetModeNormalClick);
        if (Ui.LanguageSelection != null) PrepareLanguageDropdown();
    }

    /// <summary>
    /// Fills the language dropdown and links a change in it to the app language. When a user is
    /// logged in, the choice is also saved to that user's settings.
    /// </summary>
    private void PrepareLanguageDropdown()
    {
        // The caption is set directly to the enum name of the current language, because the
        // options are added only after this line.
        Ui.LanguageSelection.captionText.text = LocalizationManager.CurrentLocalization.ToString();

        Ui.LanguageSelection.AddOptions(LocalizationManager.LocalizationList);
        Ui.LanguageSelection.onValueChanged.AddListener(x =>
        {
            // x is the index of the chosen option and is passed on as is. This works only if
            // LocalizationList is ordered like the localization enum, which Show also relies on
            // when it casts the enum to an int.
            LocalizationManager.SetLanguage(x);
            if (LoginManager.IsUserLoggedIn)
            {
                LoginManager.CurrentUserData.Settings.Localization = LocalizationManager.CurrentLocalization;
                LoginManager.UpdateUser();
            }
        });
        
        // Flags are paired with options by position, and they are applied only when there is at
        // least one flag per option. For example, 4 options with 3 flags leaves every option
        // without an image.
        if (Ui.LanguageSelection.options.Count <= Ui.Flags.Count)
        {
            for (int i = 0; i < Ui.LanguageSelection.options.Count; i++)
            {
                Ui.LanguageSelection.options[i].image = Ui.Flags[i];
            }
        }
    }

    /// <summary>
    /// Same action as the E shortcut in Update: both call ShotsEmulatorController.EmulateShots.
    /// </summary>
    private void OnEmulateShotsClick()
    {
        ShotsEmulatorController.EmulateShots();
    }

    /// <summary>
    /// Puts the default CSV paths under Application.persistentDataPath into both fields and then
    /// stores them. The reset therefore lasts after a restart, not only while the panel is open.
    /// </summary>
    private void OnResetEmulatorClicked()
    {
        var input = Application.persistentDataPath + "/ShotsToEmulateInput.csv";
        var output = Application.persistentDataPath + "/ShotsToEmulateOutput.csv";
        if (Ui.EmulatorUiInput != null)
        {
            Ui.EmulatorUiInput.text = input;
        }
        if (Ui.EmulatorUiOutput != null)
        {
            Ui.EmulatorUiOutput.text = output;
        }
        OnSaveEmulatorClicked();
    }

    /// <summary>
    /// Stores each field's text under its own PlayerPrefs key. A field that is not assigned in Ui
    /// leaves its stored value unchanged.
    /// </summary>
    private void OnSaveEmulatorClicked()
    {
        if (Ui.EmulatorUiInput != null)
        {
            PlayerPrefs.SetString("EmulatorInput", Ui.EmulatorUiInput.text);
        }
        if (Ui.EmulatorUiOutput != null)
        {
            PlayerPrefs.SetString("EmulatorOutput", Ui.EmulatorUiOutput.text);
        }
    }

    /// <summary>
    /// Restores the emulator paths from PlayerPrefs. If either stored path is missing or empty,
    /// both fields are reset to the defaults and saved, so the input path is never paired with a
    /// default output path or the other way round.
    /// </summary>
    public void LoadEmulatorValues()
    {
        var input = PlayerPrefs.GetString("EmulatorInput");
        if (string.IsNullOrEmpty(input))
        {
            OnResetEmulatorClicked();
            OnSaveEmulatorClicked();
            return;
        }

        var output = PlayerPrefs.GetString("EmulatorOutput");
        if (string.IsNullOrEmpty(output))
        {
            OnResetEmulatorClicked();
            OnSaveEmulatorClicked();
            return;
        }

        if (Ui.EmulatorUiInput != null)
        {
            Ui.EmulatorUiInput.text = input;
        }
        if (Ui.EmulatorUiOutput != null)
        {
            Ui.EmulatorUiOutput.text = output;
        }
    }

    /// <summary>
    /// The early return keeps a second Show from resetting _ignorePopupListEvent and reloading
    /// values while the panel is already open.
    /// </summary>
    public void Show()
    {
        if (Ui.Panel.activeSelf)
        {
            return;
        }

        _isHidden = false;
        _ignorePopupListEvent = true;
        Ui.Panel.SetActive(true);
        // Refresh at once so the counters are correct in the first frame, without waiting for the
        // next Update.
        UpdateValues();

        if (Ui.LanguageSelection != null)
        {
            // Selects the option whose index equals the current language's enum value. Assigning a
            // different value can raise onValueChanged, which then runs the listener from
            // PrepareLanguageDropdown with the same language.
            Ui.LanguageSelection.value = (int)LocalizationManager.CurrentLocalization;
        }
    }

    public void Hide()
    {
        _isHidden = true;
        Ui.Panel.SetActive(false);
    }

    /// <summary>
    /// Copies every field of the service's membership data into MMSDataStruct. Without data or
    /// feature flags it returns at once and leaves the struct as it was.
    /// </summary>
    private void UpdateLocalMMSData()
    {
        var mms = SecurityWrapperService.Instance.MMSData;
        if (mms == null || mms.FeatureFlags == null)
        {
            return;
        }
        // The flag array first fills the per-flag object, and the array is then built again from
        // that object. This keeps FeatureFlags and mFeatureFlags describing the same bits.
        MMSDataStruct.mFeatureFlags.SetBitArray(mms.FeatureFlags);
        MMSDataStruct.FeatureFlags = MMSDataStruct.mFeatureFlags.GetBitArray();
        MMSDataStruct.CustomerId = mms.CustomerID;
        MMSDataStruct.DataFormatVersion = mms.DataFormatVersion;
        MMSDataStruct.DeviceStatusFlag = mms.DeviceStatusFlag;
        MMSDataStruct.EsnVerificationCode = mms.ESNVerificationCode;
        MMSDataStruct.FirstUseDate = mms.FirstUseDate;
        MMSDataStruct.GraceDays = mms.GraceDays;
        MMSDataStruct.InitialRegistrationDate = mms.InitialRegistrationDate;
        MMSDataStruct.MemberFirstName = mms.MemberFirstName;
        MMSDataStruct.MemberLastName = mms.MemberLastName;
        MMSDataStruct.MemberPhone = mms.MemberPhone;
        MMSDataStruct.MembershipExpireDate = mms.MembershipExpireDate;
        MMSDataStruct.MembershipPackDate = mms.MembershipPackDate;
        MMSDataStruct.MembershipName = mms.MembershipName;
        MMSDataStruct.MembershipType = mms.MembershipType;
        MMSDataStruct.NewSystemGraceDays = mms.NewSystemGraceDays;
        MMSDataStruct.NewUnit = mms.NewUnit;
        MMSDataStruct.QuickAccessCode = mms.QuickAccessCode;
        MMSDataStruct.Registered = mms.Registered;
        MMSDataStruct.TotalShotsTaken = mms.TotalShotsTaken;
        MMSDataStruct.TotalShotsTakenLastUpdatedDate = mms.TotalShotsTakenLastUpdatedDate;
        MMSDataStruct.UnitType = mms.UnitType;
    }
	/// <summary>
	/// Refreshes the device shot count, local shot count and forced-AP toggle from
	/// SecurityWrapperService. Each control is written only if it is assigned in Ui.
	/// </summary>
	private void UpdateValues()    
	{
        if (Ui == null)
        {
		    return;
        }

        if (_isHidden)
        {
            return;
        }

	    var mms = SecurityWrapperService.Instance.MMSData;
        // The device counter needs MMSData to exist. The local counter and the AP toggle below
        // read the service directly and do not need it.
        if (mms != null && Ui.DeviceTotalShotsCounter != null)
		{
			Ui.DeviceTotalShotsCounter.text = SecurityWrapperService.Instance.MMSData.TotalShotsTaken.ToString();
		}
		if(Ui.LocalTotalShotsCounter != null)
		{
			Ui.LocalTotalShotsCounter.text = SecurityWrapperService.Instance.TotalShotsTaken.ToString();
		}
		if(Ui.ForceAPModeStatus != null)
		{
			Ui.ForceAPModeStatus.isOn = SecurityWrapperService.Instance.IsBoxForcedInAPMode;
		}
    }
	/// <summary>
	/// Several toggle names do not match the flag they show, for example ProfileClubsToggle shows
	/// Profile_About and DalviRelFlag76Toggle shows Settings_Watch_Me. SaveMMSFromPanelTo uses the
	/// same pairing, so any change must be made in both methods.
	/// </summary>
	private void SetMMSDataValues(MMSDataStructForInspector mms)
	{
		// The override toggle shows the in-memory field, not the value that SaveChanges stored in
		// PlayerPrefs.
		Ui.MMSDataToggles.OverrideMmsDataToggle.isOn = OverrideMMSData;
		Ui.MMSDataToggles.ModulePracticeToggle.isOn = mms.mFeatureFlags.Module_Practice;
		Ui.MMSDataToggles.ModuleChallengesToggle.isOn = mms.mFeatureFlags.Module_Challenges;
		Ui.MMSDataToggles.ModuleCoursePlayToggle.isOn = mms.mFeatureFlags.Module_CoursePlay;
		Ui.MMSDataToggles.ModuleGameImprovemenToggle.isOn = mms.mFeatureFlags.Module_GameImprovement;
		Ui.MMSDataToggles.ModuleProfileToggle.isOn = mms.mFeatureFlags.Module_Profile;
		Ui.MMSDataToggles.ModuleMenusToggle.isOn = mms.mFeatureFlags.Module_Menus;
		Ui.MMSDataToggles.ModuleSettingsToggle.isOn = mms.mFeatureFlags.Module_Settings;
		Ui.MMSDataToggles.ChallengesClosestToPinToggle.isOn = mms.mFeatureFlags.Challenges_ClosestToPin;
		Ui.MMSDataToggles.ChallengesLongDriveToggle.isOn = mms.mFeatureFlags.Challenges_LongDrive;
		Ui.MMSDataToggles.ChallengesTargetsToggle.isOn = mms.mFeatureFlags.Challenges_Targets;
		Ui.MMSDataToggles.ChallengesHitTheCartGuyToggle.isOn = mms.mFeatureFlags.Challenges_HitTheCartGuy;
		Ui.MMSDataToggles.ChallengesBreakingWindowsToggle.isOn = mms.mFeatureFlags.Challenges_BreakingWindows;
		Ui.MMSDataToggles.ChallengesBattleshipToggle.isOn = mms.mFeatureFlags.Challenges_Battleship;
		Ui.MMSDataToggles.MenusSessionHistoryToggle.isOn = mms.mFeatureFlags.Menus_SessionHistory;
		Ui.MMSDataToggles.MenusNumericDisplayToggle.isOn = mms.mFeatureFlags.Menus_NumericDisplay;
		Ui.MMSDataToggles.MenusSettingsToggle.isOn = mms.mFeatureFlags.Menus_Settings;
		Ui.MMSDataToggles.SettingsCameraAngleDynamicToggle.isOn = mms.mFeatureFlags.Settings_CameraAngle_Dynamic;
		Ui.MMSDataToggles.SettingsCameraAngleFirstPersonToggle.isOn = mms.mFeatureFlags.Settings_CameraAngle_FirstPerson;
		Ui.MMSDataToggles.SettingsCameraAngleDownRangeToggle.isOn = mms.mFeatureFlags.Settings_CameraAngle_DownRange;
		Ui.MMSDataToggles.SettingsCameraAngleFollowTheBallToggle.isOn = mms.mFeatureFlags.Settings_CameraAngle_FollowTheBall;
		Ui.MMSDataToggles.SettingsCameraAngle45DegreeToggle.isOn = mms.mFeatureFlags.Settings_CameraAngle_45Degree;
		Ui.MMSDataToggles.SettingsTracersAllShotsToggle.isOn = mms.mFeatureFlags.Settings_Tracers_AllShots;
		Ui.MMSDataToggles.SettingsTracersLast5Toggle.isOn = mms.mFeatureFlags.Settings_Tracers_Last5;
		Ui.MMSDataToggles.SettingsTracersSingleShotToggle.isOn = mms.mFeatureFlags.Settings_Tracers_SingleShot;
		Ui.MMSDataToggles.SettingsGroundConditionsNormalToggle.isOn = mms.mFeatureFlags.Settings_GroundConditions_Normal;
		Ui.MMSDataToggles.SettingsGroundConditionsSoftToggle.isOn = mms.mFeatureFlags.Settings_GroundConditions_Soft;
		Ui.MMSDataToggles.SettingsGroundConditionsFirmToggle.isOn = mms.mFeatureFlags.Settings_GroundConditions_Firm;
		Ui.MMSDataToggles.SettingsEnvironmentalWindToggle.isOn = mms.mFeatureFlags.Settings_Environmental_Wind;
		Ui.MMSDataToggles.SettingsEnvironmentalHumidityToggle.isOn = mms.mFeatureFlags.Settings_Environmental_Humidity;
		Ui.MMSDataToggles.SettingsEnvironmentalAltitudeToggle.isOn = mms.mFeatureFlags.Settings_Environmental_Altitude;
		Ui.MMSDataToggles.SettingsGolferOrientationToggle.isOn = mms.mFeatureFlags.Settings_GolferOrientation;
		Ui.MMSDataToggles.SettingsSideSpinSideAxisToggle.isOn = mms.mFeatureFlags.Settings_SideSpinSideAxis;
		Ui.MMSDataToggles.ProfileMainToggle.isOn = mms.mFeatureFlags.Profile_Main;
		Ui.MMSDataToggles.ProfileHistoryToggle.isOn = mms.mFeatureFlags.Profile_History;
		Ui.MMSDataToggles.ProfileClubsToggle.isOn = mms.mFeatureFlags.Profile_About;
		Ui.MMSDataToggles.ProfileStatsToggle.isOn = mms.mFeatureFlags.Profile_Stats;
		Ui.MMSDataToggles.ProfileSelviZo360LinkToggle.isOn = mms.mFeatureFlags.Profile_SelviZo360Link;
		Ui.MMSDataToggles.CoursePlayWGTCTTHSingleToggle.isOn = mms.mFeatureFlags.CoursePlay_WGT_CTTH_SingleCourse;
		Ui.MMSDataToggles.CoursePlayWGTCTTHAllToggle.isOn = mms.mFeatureFlags.CoursePlay_WGT_CTTH_AllCourses;
		Ui.MMSDataToggles.CoursePlayWGTStrokePlayAllToggle.isOn = mms.mFeatureFlags.CoursePlay_WGT_StrokePlay_AllCourses;
		Ui.MMSDataToggles.CoursePlayWGTFeatureFlag1Toggle.isOn = mms.mFeatureFlags.CoursePlay_WGT_FeatureFlag1;
		Ui.MMSDataToggles.CoursePlayWGTFeatureFlag2Toggle.isOn = mms.mFeatureFlags.CoursePlay_WGT_FeatureFlag2;
		Ui.MMSDataToggles.CoursePlayTruGolfTeaserWareToggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_TeaserWare;
		Ui.MMSDataToggles.CoursePlayTruGolfConsumerSubscriptionToggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_ConsumerSubscription;
		Ui.MMSDataToggles.CoursePlayTruGolfCommercialSubscriptionToggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CommercialSubscribtion;
		Ui.MMSDataToggles.CoursePlayTruGolfFutureToggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_Future;
		Ui.MMSDataToggles.CoursePlayTruGolfStandardPack0Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_StandardPack0;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack1Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack1;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack2Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack2;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack3Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack3;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack4Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack4;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack5Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack5;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack6Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack6;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack7Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack7;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack8Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack8;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack9Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack9_future;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack10Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack10_future;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack11Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack11_future;
		Ui.MMSDataToggles.CoursePlayTruGolfCoursePack12Toggle.isOn = mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack12_future;
		Ui.MMSDataToggles.GameImprovementFittingCenterToggle.isOn = mms.mFeatureFlags.GameImprovement_FittingCenter;
		Ui.MMSDataToggles.GameImprovementSkyProToggle.isOn = mms.mFeatureFlags.GameImprovement_SkyPro;
		Ui.MMSDataToggles.CoursePlayPerfectGolfConsumerMembershipToggle.isOn = mms.mFeatureFlags.CoursePlay_PerfectGolf_Driving_Range_and_Practice_Package;
		Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag1Toggle.isOn = mms.mFeatureFlags.CoursePlay_PerfectGolf_Basic_Simulation_Package;
		Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag2Toggle.isOn = mms.mFeatureFlags.CoursePlay_Perfect_Golf_Premium_Package;
		Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag3Toggle.isOn = mms.mFeatureFlags.CoursePlay_Perfect_Golf_Commercial_Package;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFullToggle.isOn = mms.mFeatureFlags.CoursePlay_ProTeeUnited_FullMembershipNoRestrictions;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag1Toggle.isOn = mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag1;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag2Toggle.isOn = mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag2;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag3Toggle.isOn = mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag3;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag4Toggle.isOn = mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag4;
		Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag5Toggle.isOn = mms.mFeatureFlags.CoursePlay_TestAccount_FlagOn;
		Ui.MMSDataToggles.CoursePlayTBD1Toggle.isOn = mms.mFeatureFlags.CoursePlay_TestAccount_FlagOff;
		Ui.MMSDataToggles.CoursePlayTBD2Toggle.isOn = mms.mFeatureFlags.CoursePlay_TBD_1;
		Ui.MMSDataToggles.CoursePlayTBD3Toggle.isOn = mms.mFeatureFlags.CoursePlay_TBD_2;
		Ui.MMSDataToggles.CoursePlayTBD4Toggle.isOn = mms.mFeatureFlags.CoursePlay_TBD_3;
		Ui.MMSDataToggles.ModuleClubCompareToggle.isOn = mms.mFeatureFlags.Module_ClubCompare;
		Ui.MMSDataToggles.DalviRelFlag76Toggle.isOn = mms.mFeatureFlags.Settings_Watch_Me;
		Ui.MMSDataToggles.DalviRelFlag77Toggle.isOn = mms.mFeatureFlags.Settings_PracticeGreen;
		Ui.MMSDataToggles.DalviRelFlag78Toggle.isOn = mms.mFeatureFlags.GameImprovement_SkillsAssessment;
		Ui.MMSDataToggles.DalviRelFlag79Toggle.isOn = mms.mFeatureFlags.Settings_SkillsAssessmentExportEnabled;
		Ui.MMSDataToggles.DalviRelFlag80Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Basic_One_Time_Fee;
		Ui.MMSDataToggles.DalviRelFlag81Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set1;
		Ui.MMSDataToggles.DalviRelFlag82Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set2;
		Ui.MMSDataToggles.DalviRelFlag83Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set3;
		Ui.MMSDataToggles.DalviRelFlag84Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set4;
		Ui.MMSDataToggles.DalviRelFlag85Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set5;
		Ui.MMSDataToggles.DalviRelFlag86Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set6;
		Ui.MMSDataToggles.DalviRelFlag87Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set7;
		Ui.MMSDataToggles.DalviRelFlag88Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set8;
		Ui.MMSDataToggles.DalviRelFlag89Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set9;
		Ui.MMSDataToggles.DalviRelFlag90Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set10;
		Ui.MMSDataToggles.DalviRelFlag91Toggle.isOn = mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Basic_Annual_Fee;
		Ui.MMSDataToggles.DalviRelFlag92Toggle.isOn = mms.mFeatureFlags.FitnessGolf_Flag;
		Ui.MMSDataToggles.DalviRelFlag93Toggle.isOn = mms.mFeatureFlags.V1_Interactive_Data_Integration;
		Ui.MMSDataToggles.DalviRelFlag94Toggle.isOn = mms.mFeatureFlags.V1_Interactive_FutureFlag1;
		Ui.MMSDataToggles.DalviRelFlag95Toggle.isOn = mms.mFeatureFlags.V1_Interactive_FutureFlag2;
		Ui.MMSDataToggles.DalviRelFlag96Toggle.isOn = mms.mFeatureFlags.DalviRelFlag96;
		Ui.MMSDataToggles.DalviRelFlag97Toggle.isOn = mms.mFeatureFlags.DalviRelFlag97;
		Ui.MMSDataToggles.DalviRelFlag98Toggle.isOn = mms.mFeatureFlags.DalviRelFlag98;
		Ui.MMSDataToggles.DalviRelFlag99Toggle.isOn = mms.mFeatureFlags.DalviRelFlag99;
		Ui.MMSDataToggles.DalviRelFlag100Toggle.isOn = mms.mFeatureFlags.GameImprovement_BagMapping;
		Ui.MMSDataToggles.DalviRelFlag101Toggle.isOn = mms.mFeatureFlags.Settings_DispersionCircles;
		Ui.MMSDataToggles.DalviRelFlag102Toggle.isOn = mms.mFeatureFlags.Settings_CameraAngleOffset;
		Ui.MMSDataToggles.DalviRelFlag103Toggle.isOn = mms.mFeatureFlags.Settings_Temperature;
		Ui.MMSDataToggles.DalviRelFlag104Toggle.isOn = mms.mFeatureFlags.Settings_DeviceLeveling_AlignmentMode;
		Ui.MMSDataToggles.DalviRelFlag105Toggle.isOn = mms.mFeatureFlags.DalviRelFlag105;
		Ui.MMSDataToggles.DalviRelFlag106Toggle.isOn = mms.mFeatureFlags.DalviRelFlag106;
		Ui.MMSDataToggles.DalviRelFlag107Toggle.isOn = mms.mFeatureFlags.DalviRelFlag107;
		Ui.MMSDataToggles.DalviRelFlag108Toggle.isOn = mms.mFeatureFlags.DalviRelFlag108;
		Ui.MMSDataToggles.DalviRelFlag109Toggle.isOn = mms.mFeatureFlags.DalviRelFlag109;
		Ui.MMSDataToggles.DalviRelFlag110Toggle.isOn = mms.mFeatureFlags.DalviRelFlag110;
		Ui.MMSDataToggles.DalviRelFlag111Toggle.isOn = mms.mFeatureFlags.DalviRelFlag111;
		// Registered and NewUnit are fields of the record itself, not feature flags.
		Ui.MMSDataToggles.RegisteredToggle.isOn = mms.Registered;
		Ui.MMSDataToggles.NewUnitToggle.isOn = mms.NewUnit;

		// The date inputs show the record's string date fields. A null string becomes empty text
		// so the input field never receives null.
		Ui.MMSDataInputs.LastLicenseCheckDateInput.text = mms.SMembershipPackDate ?? string.Empty;
		Ui.MMSDataInputs.ExpirationDateInput.text = mms.SMembershipExpireDate ?? string.Empty;
		Ui.MMSDataInputs.InitialRegistrationDateInput.text = mms.SInitialRegistrationDate ?? string.Empty;
		Ui.MMSDataInputs.FirstUseDateInput.text = mms.SFirstUseDate ?? string.Empty;
		Ui.MMSDataInputs.TotalShotsSaveDateInput.text = mms.STotalShotsTakenLastUpdatedDate ?? string.Empty;
		// Numeric fields are shown as plain ToString text, and SaveMMSFromPanelTo parses them back
		// with ConvertToInt.
		Ui.MMSDataInputs.CustomerIdInput.text = mms.CustomerId.ToString();
		Ui.MMSDataInputs.MembershipTypeInput.text = mms.MembershipType.ToString();
		Ui.MMSDataInputs.MembershipNameInput.text = mms.MembershipName ?? string.Empty;
		Ui.MMSDataInputs.UnitTypeInput.text = mms.UnitType ?? string.Empty;
		Ui.MMSDataInputs.QuickAccessCodeInput.text = mms.QuickAccessCode ?? string.Empty;
		Ui.MMSDataInputs.MemberFirstNameInput.text = mms.MemberFirstName ?? string.Empty;
		Ui.MMSDataInputs.MemberLastNameInput.text = mms.MemberLastName ?? string.Empty;
		Ui.MMSDataInputs.MemberPhoneInput.text = mms.MemberPhone ?? string.Empty;
		Ui.MMSDataInputs.EsnVerificationCodeInput.text = mms.EsnVerificationCode ?? string.Empty;
		Ui.MMSDataInputs.DeviceStatusInput.text = mms.DeviceStatusFlag.ToString();
		Ui.MMSDataInputs.GraceDaysInput.text = mms.GraceDays.ToString();
		Ui.MMSDataInputs.NewSystemGraceDaysInput.text = mms.NewSystemGraceDays.ToString();
		Ui.MMSDataInputs.TotalShotsTakenInput.text = mms.TotalShotsTaken.ToString();
	}
	/// <summary>
	/// Writes the panel into the given record. It is the reverse of SetMMSDataValues and uses the
	/// same toggle-to-flag pairing.
	/// </summary>
	private void SaveMMSFromPanelTo(MMSDataStructForInspector mms)
	{
		mms.mFeatureFlags.Module_Practice = Ui.MMSDataToggles.ModulePracticeToggle.isOn;
		mms.mFeatureFlags.Module_Challenges = Ui.MMSDataToggles.ModuleChallengesToggle.isOn;
		mms.mFeatureFlags.Module_CoursePlay = Ui.MMSDataToggles.ModuleCoursePlayToggle.isOn;
		mms.mFeatureFlags.Module_GameImprovement = Ui.MMSDataToggles.ModuleGameImprovemenToggle.isOn;
		mms.mFeatureFlags.Module_Profile = Ui.MMSDataToggles.ModuleProfileToggle.isOn;
		mms.mFeatureFlags.Module_Menus = Ui.MMSDataToggles.ModuleMenusToggle.isOn;
		mms.mFeatureFlags.Module_Settings = Ui.MMSDataToggles.ModuleSettingsToggle.isOn;
		mms.mFeatureFlags.Challenges_ClosestToPin = Ui.MMSDataToggles.ChallengesClosestToPinToggle.isOn;
		mms.mFeatureFlags.Challenges_LongDrive = Ui.MMSDataToggles.ChallengesLongDriveToggle.isOn;
		mms.mFeatureFlags.Challenges_Targets = Ui.MMSDataToggles.ChallengesTargetsToggle.isOn;
		mms.mFeatureFlags.Challenges_HitTheCartGuy = Ui.MMSDataToggles.ChallengesHitTheCartGuyToggle.isOn;
		mms.mFeatureFlags.Challenges_BreakingWindows = Ui.MMSDataToggles.ChallengesBreakingWindowsToggle.isOn;
		mms.mFeatureFlags.Challenges_Battleship = Ui.MMSDataToggles.ChallengesBattleshipToggle.isOn;
		mms.mFeatureFlags.Menus_SessionHistory = Ui.MMSDataToggles.MenusSessionHistoryToggle.isOn;
		mms.mFeatureFlags.Menus_NumericDisplay = Ui.MMSDataToggles.MenusNumericDisplayToggle.isOn;
		mms.mFeatureFlags.Menus_Settings = Ui.MMSDataToggles.MenusSettingsToggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngle_Dynamic = Ui.MMSDataToggles.SettingsCameraAngleDynamicToggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngle_FirstPerson = Ui.MMSDataToggles.SettingsCameraAngleFirstPersonToggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngle_DownRange = Ui.MMSDataToggles.SettingsCameraAngleDownRangeToggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngle_FollowTheBall = Ui.MMSDataToggles.SettingsCameraAngleFollowTheBallToggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngle_45Degree = Ui.MMSDataToggles.SettingsCameraAngle45DegreeToggle.isOn;
		mms.mFeatureFlags.Settings_Tracers_AllShots = Ui.MMSDataToggles.SettingsTracersAllShotsToggle.isOn;
		mms.mFeatureFlags.Settings_Tracers_Last5 = Ui.MMSDataToggles.SettingsTracersLast5Toggle.isOn;
		mms.mFeatureFlags.Settings_Tracers_SingleShot = Ui.MMSDataToggles.SettingsTracersSingleShotToggle.isOn;
		mms.mFeatureFlags.Settings_GroundConditions_Normal = Ui.MMSDataToggles.SettingsGroundConditionsNormalToggle.isOn;
		mms.mFeatureFlags.Settings_GroundConditions_Soft = Ui.MMSDataToggles.SettingsGroundConditionsSoftToggle.isOn;
		mms.mFeatureFlags.Settings_GroundConditions_Firm = Ui.MMSDataToggles.SettingsGroundConditionsFirmToggle.isOn;
		mms.mFeatureFlags.Settings_Environmental_Wind = Ui.MMSDataToggles.SettingsEnvironmentalWindToggle.isOn;
		mms.mFeatureFlags.Settings_Environmental_Humidity = Ui.MMSDataToggles.SettingsEnvironmentalHumidityToggle.isOn;
		mms.mFeatureFlags.Settings_Environmental_Altitude = Ui.MMSDataToggles.SettingsEnvironmentalAltitudeToggle.isOn;
		mms.mFeatureFlags.Settings_GolferOrientation = Ui.MMSDataToggles.SettingsGolferOrientationToggle.isOn;
		mms.mFeatureFlags.Settings_SideSpinSideAxis = Ui.MMSDataToggles.SettingsSideSpinSideAxisToggle.isOn;
		mms.mFeatureFlags.Profile_Main = Ui.MMSDataToggles.ProfileMainToggle.isOn;
		mms.mFeatureFlags.Profile_History = Ui.MMSDataToggles.ProfileHistoryToggle.isOn;
		mms.mFeatureFlags.Profile_About = Ui.MMSDataToggles.ProfileClubsToggle.isOn;
		mms.mFeatureFlags.Profile_Stats = Ui.MMSDataToggles.ProfileStatsToggle.isOn;
		mms.mFeatureFlags.Profile_SelviZo360Link = Ui.MMSDataToggles.ProfileSelviZo360LinkToggle.isOn;
		mms.mFeatureFlags.CoursePlay_WGT_CTTH_SingleCourse = Ui.MMSDataToggles.CoursePlayWGTCTTHSingleToggle.isOn;
		mms.mFeatureFlags.CoursePlay_WGT_CTTH_AllCourses = Ui.MMSDataToggles.CoursePlayWGTCTTHAllToggle.isOn;
		mms.mFeatureFlags.CoursePlay_WGT_StrokePlay_AllCourses = Ui.MMSDataToggles.CoursePlayWGTStrokePlayAllToggle.isOn;
		mms.mFeatureFlags.CoursePlay_WGT_FeatureFlag1 = Ui.MMSDataToggles.CoursePlayWGTFeatureFlag1Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_WGT_FeatureFlag2 = Ui.MMSDataToggles.CoursePlayWGTFeatureFlag2Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_TeaserWare = Ui.MMSDataToggles.CoursePlayTruGolfTeaserWareToggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_ConsumerSubscription = Ui.MMSDataToggles.CoursePlayTruGolfConsumerSubscriptionToggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CommercialSubscribtion = Ui.MMSDataToggles.CoursePlayTruGolfCommercialSubscriptionToggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_Future = Ui.MMSDataToggles.CoursePlayTruGolfFutureToggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_StandardPack0 = Ui.MMSDataToggles.CoursePlayTruGolfStandardPack0Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack1 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack1Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack2 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack2Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack3 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack3Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack4 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack4Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack5 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack5Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack6 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack6Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack7 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack7Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack8 = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack8Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack9_future = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack9Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack10_future = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack10Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack11_future = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack11Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TruGolf_CoursePack12_future = Ui.MMSDataToggles.CoursePlayTruGolfCoursePack12Toggle.isOn;
		mms.mFeatureFlags.GameImprovement_FittingCenter = Ui.MMSDataToggles.GameImprovementFittingCenterToggle.isOn;
		mms.mFeatureFlags.GameImprovement_SkyPro = Ui.MMSDataToggles.GameImprovementSkyProToggle.isOn;
		mms.mFeatureFlags.CoursePlay_PerfectGolf_Driving_Range_and_Practice_Package = Ui.MMSDataToggles.CoursePlayPerfectGolfConsumerMembershipToggle.isOn;
		mms.mFeatureFlags.CoursePlay_PerfectGolf_Basic_Simulation_Package = Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag1Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_Perfect_Golf_Premium_Package = Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag2Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_Perfect_Golf_Commercial_Package = Ui.MMSDataToggles.CoursePlayPerfectGolfFeatureFlag3Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_ProTeeUnited_FullMembershipNoRestrictions = Ui.MMSDataToggles.CoursePlayProTeeUnitedFullToggle.isOn;
		mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag1 = Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag1Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag2 = Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag2Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag3 = Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag3Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_ProTeeUnited_FutureFlag4 = Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag4Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TestAccount_FlagOn = Ui.MMSDataToggles.CoursePlayProTeeUnitedFeatureFlag5Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TestAccount_FlagOff = Ui.MMSDataToggles.CoursePlayTBD1Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TBD_1 = Ui.MMSDataToggles.CoursePlayTBD2Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TBD_2 = Ui.MMSDataToggles.CoursePlayTBD3Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_TBD_3 = Ui.MMSDataToggles.CoursePlayTBD4Toggle.isOn;
		mms.mFeatureFlags.Module_ClubCompare = Ui.MMSDataToggles.ModuleClubCompareToggle.isOn;
		mms.mFeatureFlags.Settings_Watch_Me = Ui.MMSDataToggles.DalviRelFlag76Toggle.isOn;
		mms.mFeatureFlags.Settings_PracticeGreen = Ui.MMSDataToggles.DalviRelFlag77Toggle.isOn;
		mms.mFeatureFlags.GameImprovement_SkillsAssessment = Ui.MMSDataToggles.DalviRelFlag78Toggle.isOn;
		mms.mFeatureFlags.Settings_SkillsAssessmentExportEnabled = Ui.MMSDataToggles.DalviRelFlag79Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Basic_One_Time_Fee = Ui.MMSDataToggles.DalviRelFlag80Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set1 = Ui.MMSDataToggles.DalviRelFlag81Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set2 = Ui.MMSDataToggles.DalviRelFlag82Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set3 = Ui.MMSDataToggles.DalviRelFlag83Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set4 = Ui.MMSDataToggles.DalviRelFlag84Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set5 = Ui.MMSDataToggles.DalviRelFlag85Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set6 = Ui.MMSDataToggles.DalviRelFlag86Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set7 = Ui.MMSDataToggles.DalviRelFlag87Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set8 = Ui.MMSDataToggles.DalviRelFlag88Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set9 = Ui.MMSDataToggles.DalviRelFlag89Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Set10 = Ui.MMSDataToggles.DalviRelFlag90Toggle.isOn;
		mms.mFeatureFlags.CoursePlay_CreativeGolf3D_Basic_Annual_Fee = Ui.MMSDataToggles.DalviRelFlag91Toggle.isOn;
		mms.mFeatureFlags.FitnessGolf_Flag = Ui.MMSDataToggles.DalviRelFlag92Toggle.isOn;
		mms.mFeatureFlags.V1_Interactive_Data_Integration = Ui.MMSDataToggles.DalviRelFlag93Toggle.isOn;
		mms.mFeatureFlags.V1_Interactive_FutureFlag1 = Ui.MMSDataToggles.DalviRelFlag94Toggle.isOn;
		mms.mFeatureFlags.V1_Interactive_FutureFlag2 = Ui.MMSDataToggles.DalviRelFlag95Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag96 = Ui.MMSDataToggles.DalviRelFlag96Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag97 = Ui.MMSDataToggles.DalviRelFlag97Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag98 = Ui.MMSDataToggles.DalviRelFlag98Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag99 = Ui.MMSDataToggles.DalviRelFlag99Toggle.isOn;
		mms.mFeatureFlags.GameImprovement_BagMapping = Ui.MMSDataToggles.DalviRelFlag100Toggle.isOn;
		mms.mFeatureFlags.Settings_DispersionCircles = Ui.MMSDataToggles.DalviRelFlag101Toggle.isOn;
		mms.mFeatureFlags.Settings_CameraAngleOffset = Ui.MMSDataToggles.DalviRelFlag102Toggle.isOn;
		mms.mFeatureFlags.Settings_Temperature = Ui.MMSDataToggles.DalviRelFlag103Toggle.isOn;
		mms.mFeatureFlags.Settings_DeviceLeveling_AlignmentMode = Ui.MMSDataToggles.DalviRelFlag104Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag105 = Ui.MMSDataToggles.DalviRelFlag105Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag106 = Ui.MMSDataToggles.DalviRelFlag106Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag107 = Ui.MMSDataToggles.DalviRelFlag107Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag108 = Ui.MMSDataToggles.DalviRelFlag108Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag109 = Ui.MMSDataToggles.DalviRelFlag109Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag110 = Ui.MMSDataToggles.DalviRelFlag110Toggle.isOn;
		mms.mFeatureFlags.DalviRelFlag111 = Ui.MMSDataToggles.DalviRelFlag111Toggle.isOn;
		mms.Registered = Ui.MMSDataToggles.RegisteredToggle.isOn;
		mms.NewUnit = Ui.MMSDataToggles.NewUnitToggle.isOn;

		// Dates are stored as the raw typed text, with no check that they parse as dates.
		mms.SMembershipPackDate = Ui.MMSDataInputs.LastLicenseCheckDateInput.text;
		mms.SMembershipExpireDate = Ui.MMSDataInputs.ExpirationDateInput.text;
		mms.SInitialRegistrationDate = Ui.MMSDataInputs.InitialRegistrationDateInput.text;
		mms.SFirstUseDate = Ui.MMSDataInputs.FirstUseDateInput.text;
		mms.STotalShotsTakenLastUpdatedDate = Ui.MMSDataInputs.TotalShotsSaveDateInput.text;
		// Text that does not parse becomes 0 through ConvertToInt, so a blank customer ID is saved
		// as 0.
		mms.CustomerId = ConvertToInt(Ui.MMSDataInputs.CustomerIdInput.text);
		// The narrowing cast keeps only the low bits under C#'s default unchecked arithmetic. For
		// example, 300 typed as a byte field is saved as 44.
		mms.MembershipType = (byte)ConvertToInt(Ui.MMSDataInputs.MembershipTypeInput.text);
		mms.MembershipName = Ui.MMSDataInputs.MembershipNameInput.text;
		mms.UnitType = Ui.MMSDataInputs.UnitTypeInput.text;
		mms.QuickAccessCode = Ui.MMSDataInputs.QuickAccessCodeInput.text;
		mms.MemberFirstName = Ui.MMSDataInputs.MemberFirstNameInput.text;
		mms.MemberLastName = Ui.MMSDataInputs.MemberLastNameInput.text;
		mms.MemberPhone = Ui.MMSDataInputs.MemberPhoneInput.text;
		mms.EsnVerificationCode = Ui.MMSDataInputs.EsnVerificationCodeInput.text;
		mms.DeviceStatusFlag = (byte)ConvertToInt(Ui.MMSDataInputs.DeviceStatusInput.text);
		// Short fields wrap the same way. For example, 40000 becomes -25536, and this also applies
		// to TotalShotsTaken below.
		mms.GraceDays = (short)ConvertToInt(Ui.MMSDataInputs.GraceDaysInput.text);
		mms.NewSystemGraceDays = (short)ConvertToInt(Ui.MMSDataInputs.NewSystemGraceDaysInput.text);
		mms.TotalShotsTaken = (short)ConvertToInt(Ui.MMSDataInputs.TotalShotsTakenInput.text);
		//Updating toggles into int array
		mms.FeatureFlags = mms.mFeatureFlags.GetBitArray();
	}

    /// <summary>
    /// Copies the panel into MMSDataStruct, then stores its serialized text and the override toggle
    /// as 1 or 0.
    /// </summary>
    private void SaveChanges()
    {
        // Any exception is swallowed. If it comes during the copy, MMSDataStruct may be partly
        // updated and nothing is written to PlayerPrefs.
        try
        {
            SaveMMSFromPanelTo(MMSDataStruct);
            var jsonData = MMSDataStruct.ToString();
            PlayerPrefs.SetString("MMSData", jsonData);
            PlayerPrefs.SetInt("OverrideMMS", Ui.MMSDataToggles.OverrideMmsDataToggle.isOn ? 1 : 0);
        }
        catch
        {
            //ignored
        }
    }

    /// <summary>
    /// Returns the parsed integer, or 0 for null, empty or non-numeric text. For example, "12"
    /// gives 12, while "12abc" and "" both give 0.
    /// </summary>
    private int ConvertToInt(string value)
    {
        var parsed = int.TryParse(value, out var i);
        return !parsed ? 0 : i;
    }

    /// <summary>
    /// Returns the emulator input path as typed, or an empty string when no input field is assigned
    /// in Ui.
    /// </summary>
    public string GetInputPath()
    {
        if(Ui.EmulatorUiInput != null) return Ui.EmulatorUiInput.text;
        return string.Empty;
    }

    /// <summary>
    /// Returns the emulator output path, or an empty string when no output field is assigned.
    /// </summary>
    public string GetOutputPath()
    {
        if(Ui.EmulatorUiOutput != null) return Ui.EmulatorUiOutput.text;
        return string.Empty;
    }

    private void OnConnectToDeviceClick(GameObject go)
    {
    }

    private void OnAutoConnectionClicked()
    {
    }

    private void OnAutoArmClicked()
    {
    }

    private void OnShowButtonClicked()
    {
        Show();
    }

    private void OnHideButtonClicked()
    {
        Hide();
    }

    private void OnSaveChangesClick()
    {
        SaveChanges();
    }
    /// <summary>
    /// Same path as SaveChanges but for DefaultMMSDataStruct under "DefaultMMSData". The override
    /// flag is not stored here.
    /// </summary>
    private void OnSaveAsDefaultClick()
    {
        try
        {
            SaveMMSFromPanelTo(DefaultMMSDataStruct);
            var jsonData = DefaultMMSDataStruct.ToString();
            PlayerPrefs.SetString("DefaultMMSData", jsonData);
        }
        catch
        {
            //ignored
        }
    }

    /// <summary>
    /// Only loads the defaults into the controls. Nothing is saved until Save Changes is pressed,
    /// which then writes the defaults into MMSDataStruct.
    /// </summary>
    private void OnLoadDefaultClick()
    {
        try
        {
            SetMMSDataValues(DefaultMMSDataStruct);
        }
        catch
        {
            //ignored
        }
    }

    /// <summary>
    /// The argument chooses between sending the current log (true) and the previous one (false).
    /// </summary>
    public void OnSendCurrentLogsClick()
    {
        AppLog.Log("Send current log to email");
        AppLog.SendToEmail(true);
    }

    private void OnSendPreviousLogsClick()
    {
        AppLog.Log("Send previous log to email");
        AppLog.SendToEmail(false);
    }
	/// <summary>
	/// The first call after each Show only clears the flag and returns. Later calls pass the check
	/// and then do nothing more.
	/// </summary>
	private void OnMMSServerChanged()
	{
		if (_ignorePopupListEvent)
		{
			_ignorePopupListEvent = false;
			return;
		}
	}

    private void OnArmBoxButtonClick()
    {
        SecurityWrapperService.Instance.ArmBox();
    }

    private void OnDisarmBoxButtonClick()
    {
        SecurityWrapperService.Instance.DisarmBox();
    }

    /// <summary>
    /// Reads ten range bounds and makes one test shot with random values drawn from those ranges,
    /// then saves the bounds. int.Parse throws on empty or non-numeric text, so then no shot is
    /// made and nothing is saved.
    /// </summary>
    private void OnMakeShotButtonClick()
    {
        var minShotSpeed = int.Parse(Ui.MinShotSpeedInput.text);
        var maxShotSpeed = int.Parse(Ui.MaxShotSpeedInput.text);
        var minHorizontalAngle = int.Parse(Ui.MinHorizontalAngleInput.text);
        var maxHorizontalAngle = int.Parse(Ui.MaxHorizontalAngleInput.text);
        var minLaunchAngle = int.Parse(Ui.MinLaunchAngleInput.text);
        var maxLaunchAngle = int.Parse(Ui.MaxLaunchAngleInput.text);
        var minBackSpin = int.Parse(Ui.MinBackSpinInput.text);
        var maxBackSpin = int.Parse(Ui.MaxBackSpinInput.text);
        var minSideSpin = int.Parse(Ui.MinSideSpinInput.text);
        var maxSideSpin = int.Parse(Ui.MaxSideSpinInput.text);

        var securityWrapper = SecurityWrapperService.Instance;

        // The integer Random.Range excludes its upper bound and returns the lower bound when both
        // are equal. With the default speeds, 45 and 45, the speed is always 45. The default
        // horizontal range gives -25 to 24.
        var speedParams = new DalviRelWrapper.RIPESpeedParamsType
        {
            horizontalAngle = UnityEngine.Random.Range(minHorizontalAngle, maxHorizontalAngle),
            launchAngle = UnityEngine.Random.Range(minLaunchAngle, maxLaunchAngle),
            totalSpeed = UnityEngine.Random.Range(minShotSpeed, maxShotSpeed)
        };

        // The spin axis uses the float overload, which includes both bounds (-30 to 30). Total
        // spin is drawn on its own from the summed bounds rather than computed from the drawn
        // spins. With the defaults, that range is -2000 to 1999.
        var spinParams = new DalviRelWrapper.RIPESpinParamsType
        {
            backSpin = UnityEngine.Random.Range(minBackSpin, maxBackSpin),
            sideSpin = UnityEngine.Random.Range(minSideSpin, maxSideSpin),
            spinAxis = UnityEngine.Random.Range(-30f, 30f),
            totalSpin = UnityEngine.Random.Range(minBackSpin + minSideSpin, maxBackSpin + maxSideSpin)
        };

        // Carry and maximum height are left at 0 for the test shot.
        var flightParams = new DalviRelWrapper.RIPEFlightParamsType
        {
            carry = 0f,
            maxHeight = 0f
        };

        // The shot is sent before the bounds are saved, so one that throws here leaves the
        // previous saved ranges as they were.
        securityWrapper.MakeTestShot(speedParams, spinParams, flightParams);

        // Only bounds that parsed are stored, and SaveSettings writes the whole object once after
        // all ten are packed.
        PackSetting(DebugPanelSavingKeys.MinShotSpeed, minShotSpeed);
        PackSetting(DebugPanelSavingKeys.MaxShotSpeed, maxShotSpeed);
        PackSetting(DebugPanelSavingKeys.MinHorizontalAngle, minHorizontalAngle);
        PackSetting(DebugPanelSavingKeys.MaxHorizontalAngle, maxHorizontalAngle);
        PackSetting(DebugPanelSavingKeys.MinLaunchAngle, minLaunchAngle);
        PackSetting(DebugPanelSavingKeys.MaxLaunchAngle, maxLaunchAngle);
        PackSetting(DebugPanelSavingKeys.MinBackSpin, minBackSpin);
        PackSetting(DebugPanelSavingKeys.MaxBackSpin, maxBackSpin);
        PackSetting(DebugPanelSavingKeys.MinSideSpin, minSideSpin);
        PackSetting(DebugPanelSavingKeys.MaxSideSpin, maxSideSpin);
        SaveSettings();
    }

    /// <summary>
    /// Loads the stored test-shot bounds, or seeds defaults when none are stored, then copies all
    /// ten into the inputs. The seeded defaults stay in memory only until the first shot saves
    /// them.
    /// </summary>
    public void LoadSavedSettings()
    {
        if (PlayerPrefs.HasKey(SettingsKey))
        {
            // The stored string replaces the whole object, so bounds packed earlier in memory are
            // dropped.
            _savedSettings = new JSONObject(PlayerPrefs.GetString(SettingsKey));
        }
        else
        {
            // Default ranges: speed fixed at 45, horizontal angle -25 to 25, launch angle fixed at
            // 15, and both spins -1000 to 1000.
            PackSetting(DebugPanelSavingKeys.MinShotSpeed, 45);
            PackSetting(DebugPanelSavingKeys.MaxShotSpeed, 45);
            PackSetting(DebugPanelSavingKeys.MinHorizontalAngle, -25);
            PackSetting(DebugPanelSavingKeys.MaxHorizontalAngle, 25);
            PackSetting(DebugPanelSavingKeys.MinLaunchAngle, 15);
            PackSetting(DebugPanelSavingKeys.MaxLaunchAngle, 15);
            PackSetting(DebugPanelSavingKeys.MinBackSpin, -1000);
            PackSetting(DebugPanelSavingKeys.MaxBackSpin, 1000);
            PackSetting(DebugPanelSavingKeys.MinSideSpin, -1000);
            PackSetting(DebugPanelSavingKeys.MaxSideSpin, 1000);
        }

        Ui.MinShotSpeedInput.text = _savedSettings[DebugPanelSavingKeys.MinShotSpeed.ToString()].ToString();
        Ui.MaxShotSpeedInput.text = _savedSettings[DebugPanelSavingKeys.MaxShotSpeed.ToString()].ToString();
        Ui.MinHorizontalAngleInput.text = _savedSettings[DebugPanelSavingKeys.MinHorizontalAngle.ToString()].ToString();
        Ui.MaxHorizontalAngleInput.text = _savedSettings[DebugPanelSavingKeys.MaxHorizontalAngle.ToString()].ToString();
        Ui.MinLaunchAngleInput.text = _savedSettings[DebugPanelSavingKeys.MinLaunchAngle.ToString()].ToString();
        Ui.MaxLaunchAngleInput.text = _savedSettings[DebugPanelSavingKeys.MaxLaunchAngle.ToString()].ToString();
        Ui.MinBackSpinInput.text = _savedSettings[DebugPanelSavingKeys.MinBackSpin.ToString()].ToString();
        Ui.MaxBackSpinInput.text = _savedSettings[DebugPanelSavingKeys.MaxBackSpin.ToString()].ToString();
        Ui.MinSideSpinInput.text = _savedSettings[DebugPanelSavingKeys.MinSideSpin.ToString()].ToString();
        Ui.MaxSideSpinInput.text = _savedSettings[DebugPanelSavingKeys.MaxSideSpin.ToString()].ToString();
    }

    /// <summary>
    /// Overwrites the key if it exists and adds it otherwise, so each key appears once in the
    /// stored JSON.
    /// </summary>
    private void PackSetting(DebugPanelSavingKeys key, int value)
    {
        if (_savedSettings.HasField(key.ToString()))
        {
            _savedSettings[key.ToString()] = JSONObject.Create(value);
        }
        else
        {
            _savedSettings.AddField(key.ToString(), value);
        }
    }

    /// <summary>
    /// Stores the whole settings object under SettingsKey. Nothing else in this class calls it
    /// besides OnMakeShotButtonClick.
    /// </summary>
    private void SaveSettings()
    {
        PlayerPrefs.SetString(SettingsKey, _savedSettings.ToString());
    }

    /// <summary>
    /// Flips the connection sub-panel between shown and hidden on each click.
    /// </summary>
    private void OnConnectToButtonClick()
    {
        Ui.ConnectionPanel.SetActive(!Ui.ConnectionPanel.activeSelf);
    }

    private void OnForceNetworkModeButtonClick()
    {
        // Logs the forced-AP state before the change, so the logged value is the state being left.
        AppLog.Log($"Debug Panel. Force Network Mode: Set Force AP Mode to 0. IsInAPMode = {SecurityWrapperService.Instance.IsBoxForcedInAPMode}");
        SecurityWrapperService.Instance.ForceNetworkConnect();
    }

    private void OnForceDirectModeButtonClick()
    {
        AppLog.Log($"Debug Panel. Force Direct Mode: Set Force AP Mode to 1. IsInAPMode = {SecurityWrapperService.Instance.IsBoxForcedInAPMode}");
        SecurityWrapperService.Instance.ForceDirectConnect();
    }

    private void OnRightHandButtonClick()
    {
        // The logged hand is the one before the change. false passed to SetHandedness selects
        // right-handed, and true selects left-handed, as the handler below shows.
        AppLog.Log($"Debug Panel. Right Hand click. Current hand = {(SecurityWrapperService.Instance.IsLefty ? "left" : "right")}");
        SecurityWrapperService.Instance.SetHandedness(false);
    }

    private void OnLeftHandButtonClick()
    {
        AppLog.Log($"Debug Panel. Left Hand click. Current hand = {(SecurityWrapperService.Instance.IsLefty ? "left" : "right")}");
        SecurityWrapperService.Instance.SetHandedness(true);
    }

    private void OnUpdateMMSButtonClick()
    {
        AppLog.Log("Debug Panel. Update MMS");
        SecurityWrapperService.Instance.UpdateMMS();
    }

    private void OnSetModeNormalClick()
    {
        AppLog.Log("Debug Panel. Set mode Normal");
        SecurityWrapperService.Instance.SetShotModeNormal();
    }

    private void OnSetModePuttingClick()
    {
        AppLog.Log("Debug Panel. Set mode Putting");
        SecurityWrapperService.Instance.SetShotModePutting();
    }
}
