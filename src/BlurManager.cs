/*
 * Keeps a stack of blur images so that only the most recently enabled one is visible, and the one
 * beneath reappears when it is popped.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public static class BlurManager {
    private static Stack<Image> _blurredImages;

    static BlurManager() {
        _blurredImages = new Stack<Image>();
    }

    public static void EnableBlurFor(Image image) {
        if (_blurredImages.Count > 0) {
            _blurredImages.Peek().enabled = false;
        }

        image.enabled = true;
        _blurredImages.Push(image);
    }

    /// <summary>
    /// Pops the top image whichever caller disables. Popping an empty stack throws.
    /// </summary>
    public static void DisableBlurForLastImage() {
        var img = _blurredImages.Pop();
        img.enabled = false;
        if (_blurredImages.Count > 0) {
            _blurredImages.Peek().enabled = true;
        }
    }
}
