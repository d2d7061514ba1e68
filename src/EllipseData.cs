/*
 * An ellipse description. Its two axis lengths, rotation angle and center are fixed at
 * construction, and its color can change afterwards. The color starts as a translucent blue.
 */
using UnityEngine;

public class EllipseData
{
    public readonly float EllipseA;
    public readonly float EllipseB;
    public readonly float RotateAngle;
    public readonly Vector2 CenterPoint;

    /// <summary>
    /// A static value shared by all instances: blue with alpha 0.1, so overlapping ellipses stay
    /// see-through.
    /// </summary>
    private static Color defaultEllipseColor = new Color(0, 0, 1, 0.1f);

    public EllipseData(float a, float b, float angle, Vector2 center)
    {
        this.EllipseA = a;
        this.EllipseB = b;
        this.RotateAngle = angle;
        this.CenterPoint = center;
        this.EllipseColor = defaultEllipseColor;
    }

    public Color EllipseColor { get; private set; }

    /// <summary>
    /// Only the color can change after construction, so the same data can be redrawn in another
    /// color.
    /// </summary>
    public void SetEliipseColor(Color color)
    {
        this.EllipseColor = color;
    }
}
