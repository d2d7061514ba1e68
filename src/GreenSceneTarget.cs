/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GreenSceneTarget : MonoBehaviour
{
}
