/*
 * Decides whether a shot at normalized field coordinates lands on a dog-leg target described by
 * shader floats on this object's material, and writes the shot position back into that material.
 * The shape is a straight first segment rising from the bottom centre (x = 0.5), a second segment
 * bent by the material's angle, and round caps of the target width at the start and at the far
 * end. A point inside any of these four regions counts as a hit.
 */
using UnityEngine;

public class DogTargetHelper : MonoBehaviour
{
    private Material _dogTargetMaterial;

    public bool CheckTarget(float ShootX, float ShootY)
    {
        // Fetched on every call, so the test always uses the material's current values.
        _dogTargetMaterial = GetComponent<Renderer>().material;
        bool isResult = false;

        float distance = _dogTargetMaterial.GetFloat("_Distance");
        float width = _dogTargetMaterial.GetFloat("_Width");
        float borderwidth = _dogTargetMaterial.GetFloat("_BorderTextureWidth");
        float firstbone = _dogTargetMaterial.GetFloat("_FirsBoneLength");
        float angle = _dogTargetMaterial.GetFloat("_Angle");
        float horizontalLimit = _dogTargetMaterial.GetFloat("_TargetHorizontalLimit");
        float verticalLimit = _dogTargetMaterial.GetFloat("_TargetVerticalLimit");

        _dogTargetMaterial.SetFloat("_TestShootX", ShootX);
        _dogTargetMaterial.SetFloat("_TestShootY", ShootY);

        // Moves the start point up by half the width plus the border, to the centre of the bottom
        // round cap.
        distance += width / 2 + borderwidth;
        
        
        float centerLineX = 0.5f;
        // The second segment fills the vertical room left below 1 - verticalLimit. Example: values
        // 0.3, 0.25, 0.05, 0 and 0.1 leave 0.3; at 60° this is 0.3 / cos 60° = 0.6.
        float secondBone = (1 - firstbone - distance - width/2 - borderwidth - verticalLimit)/Mathf.Cos(Mathf.Deg2Rad*angle);
        
        // Caps the sideways reach. In the example, sin 60° × 0.6 ≈ 0.52 exceeds 0.5 - 0.1 - 0.05 =
        // 0.35, so the length becomes 0.35 / 0.866 ≈ 0.404.
        if (secondBone*Mathf.Sin(Mathf.Abs(Mathf.Deg2Rad*angle)) > 0.5 - horizontalLimit - width/2 - borderwidth)
        {
            secondBone = (0.5f - horizontalLimit - width/2 - borderwidth)/Mathf.Sin(Mathf.Abs(Mathf.Deg2Rad*angle));
        }
        
        // Squared distance to the start cap centre, compared with (width/2)² so no square root is
        // needed.
        float pointOneDist = (ShootX - centerLineX) * (ShootX - centerLineX) +
                             (ShootY - distance) * (ShootY - distance);

        // Squared distance to the far cap centre, at the end of the bent segment.
        float pointTwoDist = (ShootX - centerLineX -
                              Mathf.Sin(Mathf.Deg2Rad * angle) * secondBone) *
                             (ShootX - centerLineX -
                              Mathf.Sin(Mathf.Deg2Rad * angle) * secondBone) +
                             (ShootY - distance - firstbone -
                              Mathf.Cos(Mathf.Deg2Rad*angle) * secondBone) *
                             (ShootY - distance - firstbone -
                              Mathf.Cos(Mathf.Deg2Rad*angle) * secondBone);

        float halfWidthSquared = width / 2 * (width / 2);
        
        // Line through the far end, perpendicular to the bent segment, with slope -tan(angle).
        float topBorderUpperHalf =
           distance + firstbone + secondBone * Mathf.Cos(Mathf.Deg2Rad * angle) -
           (ShootX - centerLineX - secondBone * Mathf.Sin(Mathf.Deg2Rad * angle)) * Mathf.Tan(Mathf.Deg2Rad*angle);

        // Line through the bend point whose slope is halfway between the two segments, using
        // angle/2. It separates the straight part from the bent part.
        float topBorderLowerHalf = distance + firstbone -
                                   (ShootX - centerLineX) *
                                   Mathf.Tan(Mathf.Deg2Rad * angle / 2);
        // Edge parallel to the bent segment, offset half the width to one side. The right border
        // below is the same edge on the other side.
        float leftBorder = (ShootX -centerLineX - Mathf.Cos(Mathf.Deg2Rad*angle) * width/2) * Mathf.Tan(Mathf.Deg2Rad*(90-angle)) +
                           distance + firstbone - Mathf.Sin(Mathf.Deg2Rad*angle)*width/2;

        float rightBorder = (ShootX - centerLineX + Mathf.Cos(Mathf.Deg2Rad*angle) * width/2) * Mathf.Tan(Mathf.Deg2Rad*(90-angle)) +
                           distance + firstbone + Mathf.Sin(Mathf.Deg2Rad*angle)*width/2;

        // Multiplying by |angle|/angle gives +1 or -1, which swaps the left/right comparisons for
        // negative angles. Straight-strip example: distance 0.25, width 0.1, lower joint about
        // 0.55; the shot (0.52, 0.3) is a hit.
        if(pointOneDist <= halfWidthSquared || 
           pointTwoDist <= halfWidthSquared || 
           (ShootY * Mathf.Abs(angle) / angle > leftBorder * Mathf.Abs(angle) / angle &&
           ShootY * Mathf.Abs(angle) / angle < rightBorder * Mathf.Abs(angle) / angle &&
           ShootY < topBorderUpperHalf &&
           ShootY > topBorderLowerHalf) ||
           (ShootX > centerLineX - width/2 &&
            ShootX < centerLineX + width/2 &&
            ShootY > distance &&
            ShootY < topBorderLowerHalf))
        {
            isResult = true;
        }

        return isResult;
    }
}
