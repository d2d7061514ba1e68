/// <summary>
/// Graph view told when a shot row is selected or deselected.
/// </summary>
public interface IShotHistoryGraphView
{
    void OnShotSelected(bool isSelected, ShotHistoryRowView rowView);
}
