using UnityEngine;

/// <summary>
/// The line from a ball to the pin. It is attached to its ball without following it: the line is
/// drawn where the ball is when attached or attached again.
/// </summary>
public class DistanceLineManager : MonoBehaviour
{
    [SerializeField] private LineRenderer _line;

    private Transform _pin;
    private Transform _target;
    private Vector3 _offset;

    public void SetUp()
    {
        _pin = GameObject.FindGameObjectWithTag("Pin").transform;
        _line.positionCount = 2;
    }

    public void SoftAttach(GameObject target, Vector3 offset)
    {
        _target = target.transform;
        _offset = offset;
        ReAttach();
    }

    public void ReAttach()
    {
        _line.SetPosition(0, _target.position + _offset);
        _line.SetPosition(1, _pin.position);
    }

    public void Present()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
