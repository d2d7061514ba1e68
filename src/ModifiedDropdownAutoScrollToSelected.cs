/*
 * Each time this is enabled, it scrolls the ModifiedDropdown's template list so the selected
 * option is at the top.
 */
using UnityEngine.UI.Modified;
using UnityEngine;
using UnityEngine.UI;

public class ModifiedDropdownAutoScrollToSelected : MonoBehaviour
{
    [SerializeField]
    private ModifiedDropdown _dd;
    [SerializeField]
    private ScrollRect _templateScroll;
    [SerializeField]
    private RectTransform _itemRectTransform;

    private void OnEnable()
    {        
        int idx = _dd.value;
        // Offset is the index times one item's height, so every item must share that height: index
        // 2 with 40-unit items gives y 80.
        float y = idx * _itemRectTransform.rect.height;
        _templateScroll.content.anchoredPosition = new Vector2(0, y);
    }
}
