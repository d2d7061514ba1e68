/*
 * Registers its Image with BlurManager while enabled, relying on disables happening in reverse
 * order of enables.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BlurredBackground : MonoBehaviour {
    private Image _image;

    private void OnEnable() {
        if (_image == null) {
            _image = GetComponent<Image>();
        }

        BlurManager.EnableBlurFor(_image);
    }

    private void OnDisable() {
        BlurManager.DisableBlurForLastImage();
    }
}
