using UnityEngine;

/// <summary>
/// The main canvas: holds the scene's views for the game manager to hand out.
/// </summary>
public class GameUIHolder : MonoBehaviour
{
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
    public GolfFieldFairwaysView FairwaysFieldView;
    public PreAndPostShotPillView PillPanel;
    public PanelFade PanelFade;
}
