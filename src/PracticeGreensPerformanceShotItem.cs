/*
 * Holds the four text fields of one performance shot row, which FillData sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class PracticeGreensPerformanceShotItem : MonoBehaviour
{
    public Text ShotNumber;
    public Text ClubName;
    public Text Distance;
    public Text HitMiss;
}
