/*
 * Holds the shot number, distance, offline and shape text fields for one shot row.
 */
using UnityEngine;
using UnityEngine.UI;

public class BagMappingResultsShotView : MonoBehaviour
{
	public Text ShotNumber;
	public Text Distance;
	public Text Offline;
	public Text Shape;
}
