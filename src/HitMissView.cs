using UnityEngine;

/// <summary>
/// Tells the player whether the last shot hit the practice target.
/// </summary>
public class HitMissView : MonoBehaviour
{
    [SerializeField] private GameObject _hit;
    [SerializeField] private GameObject _miss;

    public void HideAll()
    {
        _hit.SetActive(false);
        _miss.SetActive(false);
    }

    public void ShowHit()
    {
        _hit.SetActive(true);
        _miss.SetActive(false);
    }

    public void ShowMiss()
    {
        _hit.SetActive(false);
        _miss.SetActive(true);
    }
}
