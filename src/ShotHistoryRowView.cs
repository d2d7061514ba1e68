using UnityEngine;

/// <summary>
/// A shot's row in the shots history; the history views are told of its selection.
/// </summary>
public class ShotHistoryRowView : MonoBehaviour
{
}
