/// <summary>
/// View item filled from performance data and destroyed when it is no longer needed.
/// </summary>
public interface IPerformaceItem
{
    void FillData(PerformanceData performanceData);
    void DestroyItem();
}
