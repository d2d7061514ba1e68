/*
 * Draws concentric antialiased arcs, one per axis distance, into a transparent texture and shows
 * it on the attached RawImage. DrawTexture stores the settings, computes the pixel scale and
 * padding, and fills a cleared colour buffer on the calling thread. It then hands
 * GenerateAxisColors to ThreadingUtilities.Run, whose completion callback sets a volatile flag.
 * Update polls that flag and builds the Texture2D from the buffer. The arc centre sits on the
 * minDistance point at or before the texture edge, so the texture shows the range from minDistance
 * to maxDistance.
 */
using UnityEngine;

using Utilities;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
public class CoordinateAxisTextureUGUI : MonoBehaviour
{
    private int _sizeX;
    private int _sizeY;

    private int _minDistance;
    private int _maxDistance;

    private int[] _axisDistances;

    private AxisDirection _direction;
    private Color _axisColor;

    private UnityEngine.UI.RawImage _rawImage;
    private Texture2D _texture;
    private Color[] _generatedColors;

    /// <summary>
    /// Set by the completion callback given to ThreadingUtilities.Run and cleared by Update once
    /// the texture is built; while _generatingStarted is still true, DrawTexture ignores new
    /// requests.
    /// </summary>
    private volatile bool _isTextureGenerated;
    private bool _generatingStarted;

    /// <summary>
    /// Pixels per distance unit along the axis direction, e.g. sizeY 400 with distances 50..250
    /// gives 2 pixels per unit.
    /// </summary>
    private float _distanceToPixelsKoef;
    private int _circleCenterX;
    private int _circleCenterY;

    private int _thickness;

    private void Awake()
    {
        _rawImage = GetComponent<UnityEngine.UI.RawImage>();
    }

    private void Update()
    {
        // If generation is finished
        if (_isTextureGenerated)
        {
            // Create texture
            CleanUp();

            // Uses the possibly padded _sizeX/_sizeY, so the texture matches the length of
            // _generatedColors exactly.
            _texture = new Texture2D(_sizeX, _sizeY, TextureFormat.ARGB32, true);
            _texture.SetPixels(_generatedColors);
            _texture.Apply();

            _rawImage.texture = _texture;

            _generatingStarted = false;
            _isTextureGenerated = false;
        }
    }

    /// <summary>
    /// Only detaches and drops the texture reference and asks Unity to unload unreferenced assets;
    /// it does not call Destroy on the texture.
    /// </summary>
    public void CleanUp()
    {
        if (_rawImage != null)
        {
            _rawImage.texture = null;
        }

        _texture = null;
        Resources.UnloadUnusedAssets();
    }

    public enum AxisDirection
    {
        Horizontal,
        Vertical
    }

    public void DrawTexture(int texSizeX, int texSizeY, int minDistance, int maxDistance, int[] axisDistances, AxisDirection direction, Color axisColor, int thickness = 1)
    {
        if (_generatingStarted)
        {
            return;
        }

        _generatingStarted = true;

        _sizeX = texSizeX;
        _sizeY = texSizeY;

        _minDistance = minDistance;
        _maxDistance = maxDistance;
        _axisDistances = axisDistances;

        _direction = direction;
        _axisColor = axisColor;

        _thickness = thickness;

        // Calculate pixels per meter
        _distanceToPixelsKoef = (_direction == AxisDirection.Vertical) ? (float)_sizeY / (_maxDistance - _minDistance) : (float)_sizeX / (_maxDistance - _minDistance);

        // Calculate padding
        if (_maxDistance == _axisDistances[_axisDistances.Length - 1])
        {
            // When the last arc lies exactly at maxDistance it would land on the far edge, so the
            // texture grows by one distance unit of pixels, e.g. 1.6 pixels per unit adds 2
            // pixels.
            if (_direction == AxisDirection.Horizontal)
            {
                _sizeX += Mathf.RoundToInt(_distanceToPixelsKoef);
            }
            else
            {
                _sizeY += Mathf.RoundToInt(_distanceToPixelsKoef);
            }
        }

        // Generate texture
        _generatedColors = new Color[_sizeX * _sizeY];

        // Set to white with alpha = 0
        for (int i = 0; i < _generatedColors.Length; i++)
        {
            // Transparent white is the baseline, so SetPixel's alpha comparison lets any visible
            // arc colour replace it.
            _generatedColors[i] = new Color(1f, 1f, 1f, 0f);
        }

        ThreadingUtilities.Run(
            GenerateAxisColors,
            () => _isTextureGenerated = true,
            ex => AppLog.LogException(ex));
    }

    private void GenerateAxisColors()
    {
        CalculateCenter();

        for (int i = 0; i < _axisDistances.Length; i++)
        {
            // radiusStep runs from 0 for the first arc to 1 for the last, e.g. three distances
            // give 0, 0.5 and 1; DrawCircle uses it to shorten outer arcs.
            DrawCircle(_axisDistances[i], (float)i / (_axisDistances.Length - 1));
        }
    }

    private void CalculateCenter()
    {
        switch (_direction)
        {
            case AxisDirection.Horizontal:
                // The centre lies minDistance*scale pixels before the left edge, so distance d
                // lands at x = (d - minDistance)*scale, e.g. min 50 at 2 pixels per unit puts the
                // centre at -100.
                _circleCenterX = -Mathf.FloorToInt(_minDistance * _distanceToPixelsKoef);
                _circleCenterY = _sizeY / 2;
                break;

            case AxisDirection.Vertical:
                _circleCenterX = _sizeX / 2;
                _circleCenterY = -Mathf.FloorToInt(_minDistance * _distanceToPixelsKoef);
                break;
        }
    }

    private void DrawCircle(int radius, float radiusStep)
    {
        radius = Mathf.RoundToInt(radius * _distanceToPixelsKoef);

        for (var j = 0; j < _thickness; j++)
        {
            // Thickness passes alternate around the base radius: j = 0,1,2,3,4 draw radius,
            // radius-1, radius+1, radius-2, radius+2.
            var mode = j % 2;
            var index = Mathf.FloorToInt(j / 2f) + mode;
            var tempRadius = mode == 0 ? radius + index : radius - index;
            float tempRadiusSquared = tempRadius * tempRadius;
            // r²/sqrt(2r²) equals r/√2, the 45° point of the arc, e.g. radius 100 gives 71
            // samples.
            var maxXCount = Mathf.RoundToInt(tempRadiusSquared / Mathf.Sqrt(tempRadiusSquared + tempRadiusSquared));


            float ratio = _direction != AxisDirection.Vertical ? (float)_sizeX / _sizeY : (float)_sizeY / _sizeX;

            // The sample count shrinks by 0.8 + ratio*radiusStep. Example: vertical, 200x400, so
            // ratio 2 and a radius of 100 give 71/0.8 = 88 samples for the first arc and 71/2.8 =
            // 25 for the last.
            maxXCount = (int)(maxXCount / (0.8f + ratio * radiusStep));

            if (_direction == AxisDirection.Vertical)
            {
                for (int x = 0; x <= maxXCount; x++)
                {
                    // Solves the circle equation for the cross coordinate and splits its fraction
                    // between two pixels. For example, y = 10.3 with full alpha gives pixel 10 an
                    // alpha of 0.7 and pixel 11 an alpha of 0.3.
                    float y = tempRadius * Mathf.Sqrt(1f - (x * x) / tempRadiusSquared);

                    int y2 = Mathf.FloorToInt(y);
                    float alpha = y - Mathf.Floor(y);
                    float alpha1 = alpha * _axisColor.a;
                    Color col1 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, alpha1);

                    Color col2 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, _axisColor.a - alpha1);

                    SetMirroredPixels(x, y2, col2);
                    SetMirroredPixels(x, y2 + 1, col1);
                }
            }

            if (_direction == AxisDirection.Horizontal)
            {
                for (int y = 0; y <= maxXCount; y++)
                {
                    float x = tempRadius * Mathf.Sqrt(1f - (y * y) / tempRadiusSquared);

                    int x2 = Mathf.FloorToInt(x);

                    float alpha = x - Mathf.Floor(x);
                    float alpha1 = alpha * _axisColor.a;
                    Color col1 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, alpha1);

                    Color col2 = new Color(_axisColor.r, _axisColor.g, _axisColor.b, _axisColor.a - alpha1);

                    SetMirroredPixels(x2, y, col2);
                    SetMirroredPixels(x2 + 1, y, col1);
                }
            }
        }


    }

    /// <summary>
    /// Writes into the row-major buffer at x + y*width, skipping out-of-range pixels and keeping
    /// whichever colour has the higher alpha, so overlapping arcs and thickness passes do not fade
    /// each other.
    /// </summary>
    private void SetPixel(int x, int y, Color color)
    {
        if (x < 0 || y < 0 || x >= _sizeX || y >= _sizeY)
        {
            return;
        }

        int index = x + y * _sizeX;

        if (index >= 0 && index < _generatedColors.Length)
        {
            Color cur = _generatedColors[index];

            if (color.a > cur.a)
            {
                _generatedColors[index] = color;
            }
        }
    }

    /// <summary>
    /// Each sample is drawn twice, mirrored across the axis line: vertical axes mirror x about the
    /// centre, horizontal axes mirror y.
    /// </summary>
    private void SetMirroredPixels(int deltaX, int deltaY, Color color)
    {
        if (_direction == AxisDirection.Vertical)
        {
            var nextX = _circleCenterX + deltaX;
            var nextY = _circleCenterY + deltaY;
            SetPixel(nextX, nextY, color);
            nextX = _circleCenterX - deltaX;
            nextY = _circleCenterY + deltaY;
            SetPixel(nextX, nextY, color);
        }

        if (_direction == AxisDirection.Horizontal)
        {
            var nextX = _circleCenterX + deltaX;
            var nextY = _circleCenterY + deltaY;
            SetPixel(nextX, nextY, color);
            nextX = _circleCenterX + deltaX;
            nextY = _circleCenterY - deltaY;
            SetPixel(nextX, nextY, color);
        }
    }
}
