using UnityEngine;

/// <summary>
/// The shot order choice of a challenge's settings, locked where the mode fixes the order.
/// </summary>
public class ShotOrderSelectionView : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup;

    public void SetInteractable(bool interactable)
    {
        _canvasGroup.interactable = interactable;
        _canvasGroup.alpha = interactable ? 1f : 0.5f;
    }
}
