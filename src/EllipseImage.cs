/*
 * Draws ellipses as pooled UI Images. Each Image is a copy of a prefab with its own material copy.
 * The ellipse parameters are written into that material's shader properties, normalized to this
 * RectTransform's size. Pooled images are never destroyed. Clear only disables them, and later
 * draws reuse them by slot index. Static helpers compute a missing axis and a direction's
 * orientation angle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EllipseImage : MonoBehaviour
{
    [SerializeField]
    private GameObject _ellipseImagePrefab;
    /// <summary>
    /// Pool indexed by slot number. It only grows, and slot i keeps the same Image between draws.
    /// </summary>
    private readonly List<Image> _activeEllipseImages = new List<Image>();

    private RectTransform _rTrans => transform as RectTransform;
    public float Width => _rTrans.rect.width;
    public float Height => _rTrans.rect.height;

    public void DrawEllipse(EllipseData ellipseData)
    {
        Clear();
        DrawEllipseInternal(ellipseData);
    }

    /// <summary>
    /// Slots are filled in order 0, 1, 2, and so on. After Clear, any slots beyond the number of
    /// items stay disabled.
    /// </summary>
    public void DrawEllipses(IEnumerable<EllipseData> ellipseDatas)
    {
        Clear();
        int idx = 0;
        foreach (EllipseData ellipseData in ellipseDatas)
        {
            DrawEllipseInternal(ellipseData, idx);
            idx++;
        }
    }

    /// <summary>
    /// Does not clear first, so other slots keep whatever they were showing.
    /// </summary>
    public void DrawEllipseWithIndex(int idx, EllipseData ellipseData)
    {
        DrawEllipseInternal(ellipseData, idx);
    }

    public void HideEllipseWithIndex(int idx)
    {
        // An index that is negative or past the pool is ignored instead of growing the pool.
        var image = idx < 0 || _activeEllipseImages.Count <= idx ? null : _activeEllipseImages[idx];

        if (image != null)
        {
            image.enabled = false;
        }
    }

    private void DrawEllipseInternal(EllipseData data, int idx = -1)
    {
        // A negative index, as passed by DrawEllipse, means slot 0. A slot that already exists is
        // reused. Otherwise the pool grows until the slot exists.
        Image ellipse = idx < 0 || _activeEllipseImages.Count <= idx
            ? GetFreeEllipseImage(idx < 0 ? 0 : idx)
            : _activeEllipseImages[idx];
        ellipse.enabled = true;
        // Gets this slot's own material copy made in CreateNewEllipse, so the settings below
        // affect only this ellipse.
        Material ellipseMaterial = ellipse.material;
        // Both axes are divided by the width, while _TexSize carries the pixel size. For a 400x200
        // rect, an A of 100 becomes 0.25.
        float a = data.EllipseA / _rTrans.rect.width;
        float b = data.EllipseB / _rTrans.rect.width;
        // The center is given relative to the rect's middle and mapped to 0..1. For a 400x200
        // rect, (0,0) becomes (0.5,0.5) and (100,-50) becomes (0.75,0.25).
        var center = new Vector2((_rTrans.rect.width * 0.5f + data.CenterPoint.x) / _rTrans.rect.width, (_rTrans.rect.height * 0.5f + data.CenterPoint.y) / _rTrans.rect.height);
        ellipseMaterial.SetVector("_TexSize", new Vector4(_rTrans.rect.width, _rTrans.rect.height));
        ellipseMaterial.SetFloat("_EllipseA", a);
        ellipseMaterial.SetFloat("_EllipseB", b);
        ellipseMaterial.SetFloat("_EllipseAngle", data.RotateAngle);
        ellipseMaterial.SetVector("_EllipseCenter", new Vector4(center.x, center.y));
        ellipseMaterial.SetColor("_EllipseColor", data.EllipseColor);
    }

    public void Clear()
    {
        foreach (Image ellipse in _activeEllipseImages)
        {
            ellipse.enabled = false;
        }
    }

    private Image GetFreeEllipseImage(int idx)
    {
        while (_activeEllipseImages.Count <= idx)
        {
            CreateNewEllipse();
        }
        // New images come out enabled, and a reused one is re-enabled.
        Image im = _activeEllipseImages[idx];
        im.enabled = true;
        return im;
    }

    private void CreateNewEllipse()
    {
        // The copy is placed under the prefab's parent, as a sibling of the prefab.
        GameObject ellipseGo = Instantiate(_ellipseImagePrefab, _ellipseImagePrefab.transform.parent);
        Image image = ellipseGo.GetComponent<Image>();
        // Without this copy, every pooled image would share one material and show only the last
        // ellipse's parameters.
        Material materialCopy = Instantiate(image.material);
        image.material = materialCopy;
        _activeEllipseImages.Add(image);
        image.enabled = true;
    }

    /// <summary>
    /// Solves for axis b so that point (x,y) lies on an ellipse centered at (h,k), rotated by angle
    /// degrees, with axis ellipseA. For angle 0, center (0,0), a of 2 and point (1,1): numer is 1,
    /// denum is 0.75, and b is about 1.155. When the point's rotated x reaches a, denum drops to
    /// zero or below and the result is infinity or NaN.
    /// </summary>
    public static float CalcEllipseB(float x, float y, float h, float k, float angle, float ellipseA)
    {
        float angleRad = Mathf.Deg2Rad * angle;
        float numer = Mathf.Pow((y - k) * Mathf.Cos(angleRad) - (x - h) * Mathf.Sin(angleRad), 2);
        float denum = 1 - Mathf.Pow((((x - h) * Mathf.Cos(angleRad) + (y - k) * Mathf.Sin(angleRad)) / ellipseA), 2);

        return Mathf.Sqrt(numer / denum);
    }

    /// <summary>
    /// Returns the orientation of the line through direction in degrees, from 0 to 180, so opposite
    /// vectors agree. (1,1) and (-1,-1) both give 45. (1,-1) and (-1,1) both give 135. (1,0) falls
    /// to the last branch and gives 0, and (0,1) gives 90.
    /// </summary>
    public static float CalculateAngle(Vector2 direction)
    {
        if (direction.x > 0 && direction.y > 0)
        {
            return Vector2.Angle(Vector2.right, direction.normalized);
        }
        else if (direction.x < 0 && direction.y < 0)
        {
            return Vector2.Angle(Vector2.left, direction.normalized);
        }
        else if (direction.x > 0 && direction.y < 0)
        {
            return 180 - Vector2.Angle(Vector2.right, direction.normalized);
        }
        else
        {
            return 180 - Vector2.Angle(Vector2.left, direction.normalized);
        }
    }
}
