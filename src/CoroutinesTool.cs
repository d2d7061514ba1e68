using UnityEngine;

/// <summary>
/// Empty MonoBehaviour that gives the static controller a GameObject to host its coroutines, since
/// a static class cannot start one.
/// </summary>
public class CoroutinesTool : MonoBehaviour
{
}
