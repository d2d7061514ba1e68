/*
 * Each time this is enabled, it scrolls the dropdown's template list so the selected option sits
 * at the top. It assumes all items share one height: index 3 with 30-unit items gives y 90.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownAutoScrollToSelected : MonoBehaviour
{
    [SerializeField]
    private Dropdown _dd;
    [SerializeField]
    private ScrollRect _templateScroll;
    [SerializeField]
    private RectTransform _itemRectTransform;

    private void OnEnable()
    {        
        int idx = _dd.value;
        float y = idx * _itemRectTransform.rect.height;
        _templateScroll.content.anchoredPosition = new Vector2(0, y);
    }
}
