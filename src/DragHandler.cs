/*
 * Base for drag handlers: each begin-drag asks the subclass whether a drag may start, and only
 * then are drag and end events forwarded to it. IsDragging is static, so one flag is shared by
 * every handler of every subclass.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static bool IsDragging;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Overwritten on each begin, so a refused drag also clears a flag set by another handler.
        IsDragging = IsDragPossible(eventData);
        if (!IsDragging)
        {
            return;
        }

        BeginDragProcess(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!IsDragging)
        {
            return;
        }

        DragProcess(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsDragging)
        {
            return;
        }

        // Cleared before EndDragProcess runs, so the subclass already sees no drag in progress.
        IsDragging = false;
        EndDragProcess(eventData);
    }

    #region Abstract Methods

    protected abstract bool IsDragPossible(PointerEventData eventData);
    protected abstract void BeginDragProcess(PointerEventData eventData);
    protected abstract void DragProcess(PointerEventData eventData);
    protected abstract void EndDragProcess(PointerEventData eventData);

    #endregion
}
