/// <summary>
/// Table view told about changes in shot row selection and about shot deletions.
/// </summary>
public interface IShotHistoryTableView
{
    void OnShotSelected(bool isSelected, ShotHistoryRowView rowView);
    void OnShotDeleted(TFlightData flightData);
}
