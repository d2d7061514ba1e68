/*
 * Rebuilds a list of performance rows. UpdatePerformance sets the optional header, destroys the
 * rows from the previous call, then creates one row per PerformanceData beside the template
 * prefab. Each new row is kept in _performanceItems so the next call can remove it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PerformanceView : MonoBehaviour
{
    [SerializeField]
    private Text _performancePracticeNameLabel;
    [SerializeField]
    private GameObject _itemViewPrefab;
    [SerializeField]
    private GameObject _itemViewRandomPrefab;

    private readonly List<IPerformaceItem> _performanceItems = new List<IPerformaceItem>();

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
    
    public void UpdatePerformance(List<PerformanceData> performanceList, string header = null)
    {
        if (_performancePracticeNameLabel != null && header != null)
        {
            _performancePracticeNameLabel.text = header;
        }
        
        RemoveOldPerformanceItems();
        foreach(var perfomance in performanceList)
        {
            // A range with different min and max uses the random-distance prefab. Every row is
            // placed under the normal prefab's parent.
            var isRandom = !perfomance.MinDistance.NearEquals(perfomance.MaxDistance);
            var itemGo = Instantiate(isRandom ? _itemViewRandomPrefab : _itemViewPrefab, _itemViewPrefab.transform.parent);
            IPerformaceItem item = itemGo.GetComponent<IPerformaceItem>();
            item.FillData(perfomance);
            
            itemGo.SetActive(true);
            _performanceItems.Add(item);
        }
    }

    public void RemoveOldPerformanceItems()
    {
        if (_performanceItems != null && _performanceItems.Count > 0)
        {
            // Walks backwards so RemoveAt never shifts items not yet visited.
            for (int i = _performanceItems.Count - 1; i >= 0; i--)
            {
                var item = _performanceItems[i];
                item.DestroyItem();
                _performanceItems.RemoveAt(i);
            }
            _performanceItems.Clear();
        }
    }
}
