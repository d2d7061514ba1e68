/// <summary>
/// Indexed, counted source of items for a scroll list.
/// </summary>
public interface IScrollRectCollection<T>
{
    int Count { get; }

    T GetElement(int index);
}
