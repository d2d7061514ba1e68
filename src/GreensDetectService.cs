/*
 * Decides whether a ball landing position counts as on the green, based on the current game type
 * and the practice area settings. Positions in feet are scaled to meters and offset by
 * _ballZeroPos. With the fairway enabled, positions are normalised to target-relative coordinates
 * and checked by _dogTargetHelper. Otherwise a downward raycast against the driving range
 * environment samples the hit mesh's main texture, and a nearly opaque pixel counts as a hit.
 */
using System;
using UnityEngine;

public class GreensDetectService : MonoBehaviour
{
    [SerializeField]
    private float _detectHeight;

    [SerializeField]
    private CameraFairwayDetect _fairwayDetect;

    [SerializeField]
    private DogTargetHelper _dogTargetHelper;

    [SerializeField]
    private Vector3 _ballZeroPos = new Vector3(118.5399f, 0.06167692f, 0f);

    private const float DogTargetXZeroPos = -64.34f;
    private const float DogTargetSize = 365.76f;

    private Ray _lastRay;

    public void CheckIsGreen(Vector3 pos, Action<bool> callback)
    {
        _fairwayDetect.Detect(pos, callback);
    }
    
    /// <summary>
    /// Returns false outright for the listed game types. With the fairway enabled, a position is
    /// green only when it is not on the dog target; with only the practice green enabled, every
    /// position counts.
    /// </summary>
    public bool CheckIsGreen(double posXfeet, double posZfeet)
    {
        CGameManager.GAME_RULES_TYPE type = CGameManager.instance.currentGameType;
        if (type == CGameManager.GAME_RULES_TYPE.BagMapping || type == CGameManager.GAME_RULES_TYPE.WedgeMatrix ||
            type == CGameManager.GAME_RULES_TYPE.Bullseye || type == CGameManager.GAME_RULES_TYPE.ClosestToPin ||
            type == CGameManager.GAME_RULES_TYPE.LongDrive) return false;

        if (CGameManager.instance.UiHolder.PracticeAreaSettingsView.IsFairwayEnabled)
        {
            var posMeters = ConvertFromFeetToMeters(posXfeet, posZfeet);
            var posRelative = ConvertToRelativePos(posMeters);

            return !_dogTargetHelper.CheckTarget(posRelative.x, posRelative.y);
        }
        else if(CGameManager.instance.UiHolder.PracticeAreaSettingsView.IsPracticeGreenEnabled)
        {
            return true;
        }

        return CheckIsHit(ConvertFromFeetToMeters(posXfeet, posZfeet));
    }

    public bool CheckIsHit(Vector3 pos)
    {
        if (CGameManager.instance.UiHolder.PracticeAreaSettingsView.IsFairwayEnabled)
        {
            var posRelative = ConvertToRelativePos(pos);
            return _dogTargetHelper.CheckTarget(posRelative.x, posRelative.y);
        }
        
        // The ray starts at _detectHeight and is cast only 3 units down, so the environment
        // surface must lie within that span to be found.
        _lastRay =
            new Ray(new Vector3(pos.x, _detectHeight, pos.z),
            Vector3.down);
        RaycastHit hitInfo;
        if (Physics.Raycast(_lastRay, out hitInfo, 3f, LayerMask.GetMask("Driving Range Environment")))
        {
            var meshRenderer = hitInfo.transform.gameObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                var texture2d = meshRenderer.material.GetTexture("_MainTex") as Texture2D;
                if (texture2d == null)
                {
                    return false;
                }

                // Texture coordinates are scaled to pixel indices, e.g. u=0.5 on a 1024-wide
                // texture gives x=512; a pixel whose alpha is near 1 is a hit, and any other
                // result is a miss.
                var x = Mathf.RoundToInt(texture2d.width * hitInfo.textureCoord.x);
                var y = Mathf.RoundToInt(texture2d.height * hitInfo.textureCoord.y);
                if (texture2d.GetPixel(x, y).a.NearEquals(1f, 4))
                    return true;
            }
        }
        return false;
    }

    private Vector3 ConvertFromFeetToMeters(double posXfeet, double posZfeet)
    {
        // One foot is 0.3048 m, e.g. 10 ft in X adds 3.048 to _ballZeroPos.x; Y is taken from
        // _ballZeroPos unchanged.
        return _ballZeroPos + new Vector3((float)posXfeet * 0.3048f, 0, (float)posZfeet * 0.3048f);
    }
    
    public Vector2 ConvertToRelativePos(Vector3 posMeters)
    {
        // X is shifted by DogTargetXZeroPos and divided by DogTargetSize, e.g. x=118.54 gives
        // (118.54+64.34)/365.76 = 0.5; Z is divided with no offset.
        var posXrel = (posMeters.x - DogTargetXZeroPos) / DogTargetSize;
        var posZrel =  posMeters.z / DogTargetSize;

        return new Vector2(posXrel, posZrel);
    }
}
