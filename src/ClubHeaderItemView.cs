using UnityEngine;

/// <summary>
/// A column header of the bag view's club grid; the scene sets its look.
/// </summary>
public class ClubHeaderItemView : MonoBehaviour
{
}
