/*
 * Scroll-list row contract: a row reports its sizes and transforms and refreshes its view for an
 * index. Typed rows also bind to a collection and an index.
 */
using UnityEngine;

public interface IScrollableItem
{
    bool UpdateItemView(int index);

    Transform Transform { get; }

    RectTransform RectTransform { get; }

    float GetVerticalSize();

    float GetHorizontalSize();
}

public interface IScrollableItemData<T> : IScrollableItem
{
    T Value { get; set; }

    int Index { get; set; }

    void Initialization(IScrollRectCollection<T> itemsCollection, int index);
}
