/*
 * Moves this camera to height 5 above a given point, samples the screen-centre pixels after it
 * renders, and reports through the callback whether the sampled pixel is anything but pure black;
 * the result arrives on a later Update, not during the Detect call.
 */
using System;
using UnityEngine;

public class CameraFairwayDetect : MonoBehaviour {
    private bool _grab;
    private bool _done;
    private bool _wasDetected;

    private Action<bool> _detectCallback;

    public void Detect(Vector3 pos, Action<bool> callback)
    {
        _detectCallback = callback;
        transform.position = new Vector3(pos.x, 5f, pos.z);
        _grab = true;
    }

    private void Update()
    {
        if(_done)
        {
            if (_detectCallback != null)
            {
                _detectCallback.Invoke(_wasDetected);
            }
            _done = false;
        }
    }

    private void OnPostRender()
    {
        if(_grab)
        {
            // Reads the 2x2 block around the screen centre from the frame just rendered; only the
            // pixel at (0,0) of that block decides the result.
            var pixTexture = new Texture2D(2, 2);
            pixTexture.ReadPixels(new Rect((int)(Screen.width * 0.5f) - 1, (int)(Screen.height * 0.5f) - 1, 2, 2), 0, 0);

            Color c = pixTexture.GetPixel(0, 0);
            Destroy(pixTexture);
            _wasDetected = !c.Equals(Color.black);

            _grab = false;
            _done = true;
        }
    }
}
