using UnityEngine;

/// <summary>
/// The main canvas: holds the scene's views for the game manager to hand out.
/// </summary>
public class GameUIHolder : MonoBehaviour
{
    /// <summary>
    /// These fields are set in the scene. Game modes reach them through
    /// CGameManager.instance.UiHolder, as SkillsAssessmentGameType does for GreenTargetView and
    /// HitMissView.
    /// </summary>
    public NumericDisplays NumericDisplays;
    public NumericDisplayStatic NumericDisplaysStatic;
    public ClubDataView ClubDataView;
    public ClubPopUpManager ClubPopUpManager;
    public LeaderboardMenuView ChallengesGameView;
    public GameSettings GameSettings;
    public TracerManager TracerManager;
    public GameObject PauseMenuObj;
    public GameExitPanelView GameExitPanel;
    public BagMappingHudView BagMappingHudView;
    public PracticeAreaHudView PracticeAreaHudView;
    public PracticeAreaSettingsView PracticeAreaSettingsView;
    public PracticeGreensSettingsView PracticeGreensSettingsView;
    public FairwaysSettingsView FairwaysSettingsView;
    public GreenTargetView GreenTargetView;
    public OfflinePanelTargetView OfflinePanelTargetView;
    public HitMissView HitMissView;
    public DistanceToTargetView DistanceToTargetView;
    public GolfFieldFairwaysView FairwaysFieldView;
    public FairwaysOfflineView FairwaysOfflineView;
    public PreAndPostShotPillView PillPanel;
    public PanelFade PanelFade;
}
