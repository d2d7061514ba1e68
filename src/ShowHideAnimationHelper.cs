using UnityEngine;

/// <summary>
/// Slides the panel it is on in or out; the panel stays active either way.
/// </summary>
public class ShowHideAnimationHelper : MonoBehaviour
{
    public bool IsShowed { get; private set; }

    public void Show(bool show = true)
    {
        IsShowed = show;
    }
}
