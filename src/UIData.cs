/// <summary>
/// The main scene's UI data: the debug panel, battery panel, evaluation-period window, message
/// popup and upgrade note, updated each frame.
/// </summary>
public class UIData : MonoSingleton<UIData>
{
    public DebugPanelData mDebugPanelData;
    public BatteryPanelData BatteryPanelData;
    public EvaluationPeriodWindowData EvaluationPeriodWindowData;
    public MenuPopupData MenuPopupData;
    public UpgradeRequiredWindowData UpgradeRequiredWindowData;

    protected override void Awake()
    {
        base.Awake();
        mDebugPanelData.SignOnEvents();
        mDebugPanelData.LoadSavedSettings();
        mDebugPanelData.LoadEmulatorValues();
    }

    private void Update()
    {
        mDebugPanelData.Update();
        BatteryPanelData.Update();
        MenuPopupData.Update();
        UpgradeRequiredWindowData.Update();
    }
}
