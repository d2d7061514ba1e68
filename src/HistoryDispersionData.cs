/// <summary>
/// The dispersion of a shots history group's shots.
/// </summary>
public class HistoryDispersionData
{
    public ShotsDispersionData FullDispersionData = new ShotsDispersionData();
}
