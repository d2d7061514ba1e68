/// <summary>
/// The main scene's UI data: the debug panel, battery panel, evaluation-period window, message
/// popup and upgrade note, updated each frame.
/// </summary>
public class UIData : MonoSingleton<UIData>
{
    public EvaluationPeriodWindowData EvaluationPeriodWindowData;
    public MenuPopupData MenuPopupData;
    public UpgradeRequiredWindowData UpgradeRequiredWindowData;

    private void Update()
    {
        MenuPopupData.Update();
        UpgradeRequiredWindowData.Update();
    }
}
