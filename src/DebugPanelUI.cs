/*
 * Holds references to the debug panel's controls, assigned in the Inspector. These include buttons
 * for saving or loading settings, sending logs, device actions and emulator actions. Two
 * serializable nested classes group the toggles and text inputs for the MMS data fields. Paired
 * min/max inputs describe ranges for emulated shots. The class has no methods, so all behavior
 * belongs to whatever code reads these fields and hooks their events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanelUI : MonoBehaviour
{
    /// <summary>
    /// Marked serializable so Unity stores the nested references as part of this component and
    /// shows them as one foldout in the Inspector. Each field is one on/off control.
    /// </summary>
    [System.Serializable]
    public class UIMMSDataToggles
    {
        public Toggle OverrideMmsDataToggle;
        public Toggle RegisteredToggle;
        public Toggle NewUnitToggle;
        public Toggle ModulePracticeToggle;
        public Toggle ModuleChallengesToggle;
        public Toggle ModuleCoursePlayToggle;
        public Toggle ModuleGameImprovemenToggle;
        public Toggle ModuleProfileToggle;
        public Toggle ModuleMenusToggle;
        public Toggle ModuleSettingsToggle;
        public Toggle ChallengesClosestToPinToggle;
        public Toggle ChallengesLongDriveToggle;
        public Toggle ChallengesTargetsToggle;
        public Toggle ChallengesHitTheCartGuyToggle;
        public Toggle ChallengesBreakingWindowsToggle;
        public Toggle ChallengesBattleshipToggle;
        public Toggle MenusSessionHistoryToggle;
        public Toggle MenusNumericDisplayToggle;
        public Toggle MenusSettingsToggle;
        public Toggle SettingsCameraAngleDynamicToggle;
        public Toggle SettingsCameraAngleFirstPersonToggle;
        public Toggle SettingsCameraAngleDownRangeToggle;
        public Toggle SettingsCameraAngleFollowTheBallToggle;
        public Toggle SettingsCameraAngle45DegreeToggle;
        public Toggle SettingsTracersAllShotsToggle;
        public Toggle SettingsTracersLast5Toggle;
        public Toggle SettingsTracersSingleShotToggle;
        public Toggle SettingsGroundConditionsNormalToggle;
        public Toggle SettingsGroundConditionsSoftToggle;
        public Toggle SettingsGroundConditionsFirmToggle;
        public Toggle SettingsEnvironmentalWindToggle;
        public Toggle SettingsEnvironmentalHumidityToggle;
        public Toggle SettingsEnvironmentalAltitudeToggle;
        public Toggle SettingsGolferOrientationToggle;
        public Toggle SettingsSideSpinSideAxisToggle;
        public Toggle ProfileMainToggle;
        public Toggle ProfileHistoryToggle;
        public Toggle ProfileClubsToggle;
        public Toggle ProfileStatsToggle;
        public Toggle ProfileSelviZo360LinkToggle;
        public Toggle CoursePlayWGTCTTHSingleToggle;
        public Toggle CoursePlayWGTCTTHAllToggle;
        public Toggle CoursePlayWGTStrokePlayAllToggle;
        public Toggle CoursePlayWGTFeatureFlag1Toggle;
        public Toggle CoursePlayWGTFeatureFlag2Toggle;
        public Toggle CoursePlayTruGolfTeaserWareToggle;
        public Toggle CoursePlayTruGolfConsumerSubscriptionToggle;
        public Toggle CoursePlayTruGolfCommercialSubscriptionToggle;
        public Toggle CoursePlayTruGolfFutureToggle;
        public Toggle CoursePlayTruGolfStandardPack0Toggle;
        public Toggle CoursePlayTruGolfCoursePack1Toggle;
        public Toggle CoursePlayTruGolfCoursePack2Toggle;
        public Toggle CoursePlayTruGolfCoursePack3Toggle;
        public Toggle CoursePlayTruGolfCoursePack4Toggle;
        public Toggle CoursePlayTruGolfCoursePack5Toggle;
        public Toggle CoursePlayTruGolfCoursePack6Toggle;
        public Toggle CoursePlayTruGolfCoursePack7Toggle;
        public Toggle CoursePlayTruGolfCoursePack8Toggle;
        public Toggle CoursePlayTruGolfCoursePack9Toggle;
        public Toggle CoursePlayTruGolfCoursePack10Toggle;
        public Toggle CoursePlayTruGolfCoursePack11Toggle;
        public Toggle CoursePlayTruGolfCoursePack12Toggle;
        public Toggle GameImprovementFittingCenterToggle;
        public Toggle GameImprovementSkyProToggle;
        public Toggle CoursePlayPerfectGolfConsumerMembershipToggle;
        public Toggle CoursePlayPerfectGolfFeatureFlag1Toggle;
        public Toggle CoursePlayPerfectGolfFeatureFlag2Toggle;
        public Toggle CoursePlayPerfectGolfFeatureFlag3Toggle;
        public Toggle CoursePlayProTeeUnitedFullToggle;
        public Toggle CoursePlayProTeeUnitedFeatureFlag1Toggle;
        public Toggle CoursePlayProTeeUnitedFeatureFlag2Toggle;
        public Toggle CoursePlayProTeeUnitedFeatureFlag3Toggle;
        public Toggle CoursePlayProTeeUnitedFeatureFlag4Toggle;
        public Toggle CoursePlayProTeeUnitedFeatureFlag5Toggle;
        public Toggle CoursePlayTBD1Toggle;
        public Toggle CoursePlayTBD2Toggle;
        public Toggle CoursePlayTBD3Toggle;
        public Toggle CoursePlayTBD4Toggle;
        public Toggle ModuleClubCompareToggle;
        /// <summary>
        /// The DalviRelFlag toggles form a continuous run numbered 76 through 111 by name suffix,
        /// which is 36 toggles.
        /// </summary>
        public Toggle DalviRelFlag76Toggle;
        public Toggle DalviRelFlag77Toggle;
        public Toggle DalviRelFlag78Toggle;
        public Toggle DalviRelFlag79Toggle;
        public Toggle DalviRelFlag80Toggle;
        public Toggle DalviRelFlag81Toggle;
        public Toggle DalviRelFlag82Toggle;
        public Toggle DalviRelFlag83Toggle;
        public Toggle DalviRelFlag84Toggle;
        public Toggle DalviRelFlag85Toggle;
        public Toggle DalviRelFlag86Toggle;
        public Toggle DalviRelFlag87Toggle;
        public Toggle DalviRelFlag88Toggle;
        public Toggle DalviRelFlag89Toggle;
        public Toggle DalviRelFlag90Toggle;
        public Toggle DalviRelFlag91Toggle;
        public Toggle DalviRelFlag92Toggle;
        public Toggle DalviRelFlag93Toggle;
        public Toggle DalviRelFlag94Toggle;
        public Toggle DalviRelFlag95Toggle;
        public Toggle DalviRelFlag96Toggle;
        public Toggle DalviRelFlag97Toggle;
        public Toggle DalviRelFlag98Toggle;
        public Toggle DalviRelFlag99Toggle;
        public Toggle DalviRelFlag100Toggle;
        public Toggle DalviRelFlag101Toggle;
        public Toggle DalviRelFlag102Toggle;
        public Toggle DalviRelFlag103Toggle;
        public Toggle DalviRelFlag104Toggle;
        public Toggle DalviRelFlag105Toggle;
        public Toggle DalviRelFlag106Toggle;
        public Toggle DalviRelFlag107Toggle;
        public Toggle DalviRelFlag108Toggle;
        public Toggle DalviRelFlag109Toggle;
        public Toggle DalviRelFlag110Toggle;
        public Toggle DalviRelFlag111Toggle;
    }

    /// <summary>
    /// Every field here is an InputField, so dates, ids, counts and grace days are all entered as
    /// text. Parsing and validation are left to whoever reads them.
    /// </summary>
    [System.Serializable]
    public class UIMMSDataInputs
    {
        /// <summary>
        /// Dates are plain text boxes. Nothing in this class enforces a format.
        /// </summary>
        public InputField LastLicenseCheckDateInput;
        public InputField ExpirationDateInput;
        public InputField InitialRegistrationDateInput;
        public InputField FirstUseDateInput;
        public InputField TotalShotsSaveDateInput;
        public InputField CustomerIdInput;
        public InputField MembershipTypeInput;
        public InputField MembershipNameInput;
        public InputField UnitTypeInput;
        public InputField QuickAccessCodeInput;
        public InputField MemberFirstNameInput;
        public InputField MemberLastNameInput;
        public InputField MemberPhoneInput;
        public InputField EsnVerificationCodeInput;
        public InputField DeviceStatusInput;
        public InputField GraceDaysInput;
        public InputField NewSystemGraceDaysInput;
        /// <summary>
        /// Being text, a value such as "12a" is accepted by the field itself.
        /// </summary>
        public InputField TotalShotsTakenInput;
    }

    public GameObject Root;
    public Button CloseButton;

    public Button SaveChangesButton;
    public Button SaveAsDefaultButton;
    public Button LoadDefaultButton;

    public Button ShowButton;

    public Button SendCurrentLogsButton;
    public Button SendPrevLogsButton;

    public Button ArmBoxButton;
    public Button DisarmBoxButton;
    public Button MakeShotButton;
    public Button ConnectToButton;
    public Button ForceDirectModeButton;
    public Button ForceNetworkModeButton;
    public Button LeftHandButton;
    public Button RightHandButton;

    /// <summary>
    /// A Toggle, unlike the neighbouring force-mode Buttons, so it holds a state that can be read
    /// rather than firing a single action.
    /// </summary>
    public Toggle ForceAPModeStatus;
    public Toggle AutoConnectionToggle;
    public Toggle AutoArmToggle;

    /// <summary>
    /// Two separate counters, so the local and device shot totals can be shown side by side and
    /// compared.
    /// </summary>
    public Text LocalTotalShotsCounter;
    public Text DeviceTotalShotsCounter;

    public Text LastSaveDate;

    public Dropdown MMSServerPopupList;

    public InputField MMSServiceInput;
    /// <summary>
    /// Because the nested classes are serializable, Unity's deserializer fills these instances when
    /// the component loads. They are then not null in a loaded scene even though no initializer is
    /// written.
    /// </summary>
    public UIMMSDataToggles MMSDataToggles;
    public UIMMSDataInputs MMSDataInputs;

    // EMULATOR
    public GameObject Panel;

    public GameObject ConnectionPanel;

    /// <summary>
    /// Both emulator fields are editable InputFields. Nothing here makes the output field
    /// read-only.
    /// </summary>
    public InputField EmulatorUiInput;
    public InputField EmulatorUiOutput;

    public Button SaveEmulatorButton;
    public Button ResetEmulatorButton;
    public Button EmulateShotsEventListener;

    public Button UpdateMMSButton;
    public Button SetModePuttingButton;
    public Button SetModeNormalButton;

    /// <summary>
    /// Five min/max pairs follow, one pair per emulated shot quantity. No check here keeps a min at
    /// or below its max.
    /// </summary>
    public InputField MinShotSpeedInput;
    public InputField MaxShotSpeedInput;
    public InputField MinHorizontalAngleInput;
    public InputField MaxHorizontalAngleInput;
    public InputField MinLaunchAngleInput;
    public InputField MaxLaunchAngleInput;
    public InputField MinBackSpinInput;
    public InputField MaxBackSpinInput;
    public InputField MinSideSpinInput;
    public InputField MaxSideSpinInput;

    public Dropdown LanguageSelection;
    public List<Sprite> Flags;
}
