using UnityEngine;

/// <summary>
/// The shot seen from above: where the ball landed and came to rest, offline to the side and
/// distance up, scaled to the graph's height.
/// </summary>
public class ClubDataGraphView : MonoBehaviour
{
    [SerializeField] private RectTransform _graph;
    [SerializeField] private RectTransform _carryMark;
    [SerializeField] private RectTransform _totalMark;
    [SerializeField] private float _maxDistance = 400f;

    public void Setup(TFlightData flightData)
    {
        float scale = _graph.rect.height / _maxDistance;
        _carryMark.anchoredPosition = new Vector2(flightData.carryPosX, flightData.carryPosY) * scale;
        _totalMark.anchoredPosition = new Vector2(flightData.totalPosX, flightData.totalPosY) * scale;
        _carryMark.gameObject.SetActive(true);
        _totalMark.gameObject.SetActive(true);
    }

    public void ResetView()
    {
        _carryMark.gameObject.SetActive(false);
        _totalMark.gameObject.SetActive(false);
    }
}
