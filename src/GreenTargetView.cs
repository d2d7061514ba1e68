/*
 * Creates one green target on the field, removes it, and forwards ball checks to it. Callers use
 * one of two public routes: a skills-assessment circle of a given diameter, or a practice field
 * type whose size PracticeGreensController supplies. Both routes end in CreateGreenTarget. It
 * loads a prefab from Resources, places it a given number of yards straight down the z axis from
 * the driving pin, scales it, and keeps its PracticeGreensTargetView. GetPosition, CheckBall and
 * RemoveTarget all act on that kept view, so a target must have been created first.
 */
using System;
using UnityEngine;

public class GreenTargetView : MonoBehaviour
{
    [SerializeField]
    private Transform _offlineSprite;
    [SerializeField]
    private GameObject _drivingPin;

    private const string PrefabsFolder = "TargetGreen";
    private const string Easy1Name = "TargetEasy1";
    private const string Easy2Name = "TargetEasy2";
    private const string Easy3Name = "TargetEasy3";
    private const string Med4Name = "TargetMed4";
    private const string Med5Name = "TargetMed5";
    private const string Med6Name = "TargetMed6";
    private const string Hard7Name = "TargetHard7";
    private const string Hard8Name = "TargetHard8";
    private const string Hard9Name = "TargetHard9";
    private const float BorderThicknessCoefficient = 1.0845f;

    /// <summary>
    /// Replaced on each creation without destroying the old target, so callers call RemoveTarget
    /// before creating another.
    /// </summary>
    private PracticeGreensTargetView _practiceTargetView;

    public void CreateSkillsAssessmentTarget(int circleDiameter, float yardsDistance, ITargetHitResultReceiver hitResultReceiver)
    {
        // Diameter in yards times 0.9144 gives metres, then all three components are scaled by
        // 1.0845. For diameter 10: x and y are 10 × 0.9144 × 1.0845 ≈ 9.917, and z is 1.0845.
        Vector3 size = new Vector3(circleDiameter * 0.9144f, circleDiameter * 0.9144f, 1f) * BorderThicknessCoefficient;

        // This route always uses the Easy1 prefab, whatever the size.
        CreateGreenTarget(PracticeAreaFieldType.Easy1, yardsDistance, size, hitResultReceiver);
    }

    public void CreateTarget(PracticeAreaFieldType greenField, float yardsDistance, ITargetHitResultReceiver hitResultReceiver)
    {
        Vector3 size = PracticeGreensController.GetFieldSize(greenField);

        CreateGreenTarget(greenField, yardsDistance, size, hitResultReceiver);
    }

    public Vector3 GetPosition()
    {
        return _practiceTargetView.transform.position;
    }

    private void CreateGreenTarget(PracticeAreaFieldType greenField, float distance, Vector3 size, ITargetHitResultReceiver hitResultReceiver)
    {
        string prefabName = GetPrefabNameFromType(greenField);
        // The spawn position is only temporary, because position and rotation are overwritten
        // below.
        var greenTarget = Instantiate(Resources.Load(prefabName), new Vector3(118, 0.05f, 60), Quaternion.identity) as GameObject;

        // The cast gives null when the loaded asset is not a GameObject, and that case throws
        // rather than leaving no target.
        if (greenTarget == null)
        {
            throw new Exception("Target prefab not created");
        }

        // A 90° turn about x moves the prefab from the XY plane onto the ground plane.
        greenTarget.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        // The distance is converted from yards to metres along +z from the pin. For example, 100
        // yards puts the target 91.44 m ahead, 0.01 above the ground.
        greenTarget.transform.position = new Vector3(_drivingPin.transform.position.x,
                                                          0.01f,
                                                          _drivingPin.transform.position.z + distance * 0.9144f);
        greenTarget.transform.localScale = size;

        _practiceTargetView = greenTarget.GetComponent<PracticeGreensTargetView>();
        // Passing the receiver here is how hit or miss results reach the caller after CheckBall.
        _practiceTargetView.Init(hitResultReceiver);
    }

    private string GetPrefabNameFromType(PracticeAreaFieldType greenField)
    {
        // Any type not matched below falls back to the Easy1 prefab.
        string greenName = Easy1Name;
        switch (greenField)
        {
            case PracticeAreaFieldType.Easy1:
                greenName = Easy1Name;
                break;
            case PracticeAreaFieldType.Easy2:
                greenName = Easy2Name;
                break;
            case PracticeAreaFieldType.Easy3:
                greenName = Easy3Name;
                break;
            // Med and Hard types map to prefabs numbered 4–9. For example, Hard2 gives
            // "TargetGreen/TargetHard8".
            case PracticeAreaFieldType.Med1:
                greenName = Med4Name;
                break;
            case PracticeAreaFieldType.Med2:
                greenName = Med5Name;
                break;
            case PracticeAreaFieldType.Med3:
                greenName = Med6Name;
                break;
            case PracticeAreaFieldType.Hard1:
                greenName = Hard7Name;
                break;
            case PracticeAreaFieldType.Hard2:
                greenName = Hard8Name;
                break;
            case PracticeAreaFieldType.Hard3:
                greenName = Hard9Name;
                break;
        }

        return string.Format("{0}/{1}", PrefabsFolder, greenName);
    }

    public void RemoveTarget()
    {
        // Does nothing when no target has been created yet.
        if (_practiceTargetView != null)
        {
            _practiceTargetView.Remove();
        }
    }

    public void CheckBall(Transform ballTrans)
    {
        _practiceTargetView.CheckBall(ballTrans);
    }
}
