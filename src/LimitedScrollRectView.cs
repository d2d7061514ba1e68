/*
 * Shows a collection in a ScrollRect through a pool of at most _scrollItemsCount item objects,
 * reusing them as the user scrolls. Initialization instantiates the pool and stacks the items from
 * the content's top or left edge, with fixed spacing between them. Each scroll callback compares
 * the normalized position with the previous one to find the direction. When the end item passes a
 * hidden spawn marker, SetNextItem moves the item from the opposite end, rebinds it to a new data
 * index and repositions it. _ySize or _xSize holds the content length and the running placement
 * offset that these steps share.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class LimitedScrollRectView : MonoBehaviour
{
    [SerializeField]
    private int _scrollItemsCount = 10;
    [SerializeField]
    private GameObject _itemVerticalPrefab;
    [SerializeField]
    private GameObject _itemHorizontalPrefab;
    [SerializeField]
    private bool _isVertical;
    [SerializeField]
    private float _spacingY = 20;
    [SerializeField]
    private float _spacingX = 20;
    [SerializeField]
    private RectTransform _upSpawnPoint;
    [SerializeField]
    private RectTransform _rightSpawnPoint;
    [SerializeField]
    private RectTransform _downSpawnPoint;
    [SerializeField]
    private RectTransform _leftSpawnPoint;

    /// <summary>
    /// Items in on-screen order: element 0 is at the top or left and the last element is at the far
    /// end. SetNextItem rotates this list.
    /// </summary>
    private System.Collections.Generic.List<IScrollableItem> _scrollableRects = new System.Collections.Generic.List<IScrollableItem>();
    private ScrollRect _scrollRect;
    private Vector2 _lastMoveVector = Vector2.zero;
    /// <summary>
    /// Running content length along the scroll axis. It is where the next appended item starts, and
    /// it is written to content.sizeDelta.
    /// </summary>
    private float _ySize;
    private float _xSize;
    /// <summary>
    /// Data index bound to the last item in _scrollableRects.
    /// </summary>
    private int _index;
    /// <summary>
    /// True while scrolling toward later data. It decides whether GetNextPosition appends at the
    /// end or places an item at the front.
    /// </summary>
    private bool _isMoveUp = true;
    private bool _isMoveLeft = true;
    private float _visibleHeight;
    private float _visibleWidth;

    /// <summary>
    /// The size the recycled end item had before rebinding, which is needed to shrink _ySize or
    /// _xSize by the right amount.
    /// </summary>
    private float _lastRemovedHeight;
    private float _lastRemovedWidth;

    void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        PrepareScrollWithOrientation();
        _scrollRect.onValueChanged.AddListener(OnScrollChange);
        _visibleHeight = _scrollRect.gameObject.GetComponent<RectTransform>().rect.height;
        _visibleWidth = _scrollRect.gameObject.GetComponent<RectTransform>().rect.width;
        // The spawn points are hidden, but their world positions still serve as recycle thresholds
        // in OnScrollChange.
        _upSpawnPoint.gameObject.SetActive(false);
        _rightSpawnPoint.gameObject.SetActive(false);
        _downSpawnPoint.gameObject.SetActive(false);
        _leftSpawnPoint.gameObject.SetActive(false);
    }

    private void PrepareScrollWithOrientation()
    {
        _scrollRect.horizontal = !_isVertical;
        _scrollRect.vertical = _isVertical;
        if (_isVertical)
        {
            _scrollRect.content.anchorMin = new Vector2(0, 1);
            _scrollRect.content.anchorMax = new Vector2(1, 1);
        }
        else
        {
            _scrollRect.content.anchorMin = new Vector2(0, 0);
            _scrollRect.content.anchorMax = new Vector2(0, 1);
        }
    }

    public void Initialization<T>(IScrollRectCollection<T> scrollRectCollection)
    {
        // Starting at the spacing leaves one gap before the first item. With spacing 20 and items
        // 100 tall, items land at y -20 and -140, and the content height becomes 260.
        _ySize = _spacingY;
        _xSize = _spacingX;
        for (int i = 0; i < _scrollItemsCount; i++)
        {
            // Stops at the collection size, so a short collection creates fewer items. _index ends
            // at the last created index.
            if (i >= scrollRectCollection.Count)
            {
                break;
            }
            _index = i;
            var sourcePrefab = _isVertical ? _itemVerticalPrefab : _itemHorizontalPrefab;
            var itemGO = Instantiate(sourcePrefab, _scrollRect.content);
            itemGO.SetActive(true);
            // The prefab must carry a component that implements IScrollableItemData<T>.
            var dataItem = itemGO.GetComponent<IScrollableItemData<T>>();
            dataItem.Initialization(scrollRectCollection, i);
            itemGO.transform.localPosition = GetNewLocalPosition(dataItem);
            _scrollableRects.Add(dataItem);
        }
    }

    private Vector3 GetNewLocalPosition(IScrollableItem item)
    {
        if (_isVertical)
        {
            var v3 = item.Transform.localPosition;
            return new Vector3(v3.x, GetNextPosition(item.GetVerticalSize()), 0);
        }
        return new Vector3(GetNextPosition(item.GetHorizontalSize()), item.Transform.localPosition.y, 0);
    }

    private float GetNextPosition(float itemSize)
    {
        float position;
        if (_isVertical)
        {
            if (_isMoveUp)
            {
                position = _ySize;
                _ySize += itemSize + _spacingY;
            }
            else
            {
                // Placing an item at the front works backward from the total length. For example,
                // three 100-unit items at -140, -260 and -380 give _ySize 500. Moving the last
                // item to the front gives 500-120=380, and 380 minus the elements size of 360
                // gives 20, so the item returns to y -20.
                _ySize -= _lastRemovedHeight + _spacingY;
                position = _ySize - GetElementsSize();
            }
            _scrollRect.content.sizeDelta = new Vector2(0, _ySize);
            // The content is anchored to the top, so vertical offsets become negative y.
            // Horizontal offsets stay positive x.
            return -position;
        }

        if (_isMoveLeft)
        {
            position = _xSize;
            _xSize += itemSize + _spacingX;
        }
        else
        {
            _xSize -= _lastRemovedWidth + _spacingX;
            position = _xSize - GetElementsSize();
        }
        _scrollRect.content.sizeDelta = new Vector2(_xSize, 0);
        return position;
    }

    private bool SetNextItem(int index)
    {
        // When scrolling forward, the first item moves to the end. Otherwise the last item moves
        // to the front.
        if (_isMoveUp && _isVertical || _isMoveLeft && !_isVertical)
        {
            var firstItem = _scrollableRects[0];
            // If UpdateItemView returns false, the item stays in place and the caller leaves
            // _index unchanged.
            if (firstItem.UpdateItemView(index))
            {
                _scrollableRects.RemoveAt(0);
                _scrollableRects.Add(firstItem);
                firstItem.Transform.localPosition = GetNewLocalPosition(firstItem);
                return true;
            }
            return false;
        }

        var item = _scrollableRects[_scrollableRects.Count - 1];
        // The sizes are read before UpdateItemView, because GetNextPosition must subtract the size
        // the item had at the end.
        _lastRemovedHeight = item.GetVerticalSize();
        _lastRemovedWidth = item.GetHorizontalSize();
        if (item.UpdateItemView(index))
        {
            _scrollableRects.RemoveAt(_scrollableRects.Count - 1);
            _scrollableRects.Insert(0, item);
            item.Transform.localPosition = GetNewLocalPosition(item);
            return true;
        }
        return false;
    }

    private float GetElementsSize()
    {
        float position = 0;
        // Adds spacing plus size for every item, including the one just moved to the front.
        for (int i = 0; i < _scrollableRects.Count; i++)
        {
            if (_isVertical)
            {
                position += _spacingY + _scrollableRects[i].GetVerticalSize();
            }
            else
            {
                position += _spacingX + _scrollableRects[i].GetHorizontalSize();
            }
        }
        return position;
    }

    private void OnScrollChange(Vector2 vector)
    {
        if (_isVertical)
        {
            // A falling normalized y means the content is moving toward later items. An unchanged
            // y takes the backward branch. Only one item is recycled per callback.
            if (_lastMoveVector.y > vector.y)
            {
                _isMoveUp = true;
                var position = _downSpawnPoint.position;
                // Recycles once the last item has risen above the bottom marker.
                if (position.y - _scrollableRects[_scrollableRects.Count - 1].Transform.position.y < 0)
                {
                    var complete = SetNextItem(_index + 1);
                    if (complete)
                    {
                        _index++;
                    }
                }
            }
            else
            {
                _isMoveUp = false;
                var position = _upSpawnPoint.position;
                if (position.y - _scrollableRects[0].Transform.position.y > 0)
                {
                    // With a full pool, the first item shows _index - _scrollItemsCount + 1, so
                    // the item before it is _index - _scrollItemsCount.
                    var complete = SetNextItem(_index - _scrollItemsCount);
                    if (complete)
                    {
                        _index--;
                    }
                }
            }
        }
        else
        {
            // A rising normalized x means the view is moving toward later items.
            if (_lastMoveVector.x < vector.x)
            {
                _isMoveLeft = true;
                var position = _rightSpawnPoint.position;
                if (position.x - _scrollableRects[_scrollableRects.Count - 1].Transform.position.x > 0)
                {
                    var complete = SetNextItem(_index + 1);
                    if (complete)
                    {
                        _index++;
                    }
                }
            }
            else
            {
                _isMoveLeft = false;
                var position = _leftSpawnPoint.position;
                if (position.x - _scrollableRects[0].Transform.position.x < 0)
                {
                    var complete = SetNextItem(_index - _scrollItemsCount);
                    if (complete)
                    {
                        _index--;
                    }
                }
            }
        }
        _lastMoveVector = vector;
    }
}
