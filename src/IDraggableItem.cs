/// <summary>
/// Drag-and-drop item holding data of type T, which can be reset partially or fully.
/// </summary>
public interface IDraggableItem<T>
{
    T ItemData { get; set; }
    bool IsEmptyForDrop { get; }
    void ResetItem(bool fullReset = false);
}
