using UnityEngine;

/// <summary>
/// A slot of the bag view's club grid; the scene sets its look.
/// </summary>
public class ClubBagItemView : MonoBehaviour
{
}
