/*
 * Spins its GameObject about the forward axis at one full turn per second.
 */
using UnityEngine;

public class SpinningTransform : MonoBehaviour
{
    private const float DegreesPerSecond = -360f;

    private void Update()
    {
        var degrees = DegreesPerSecond * Time.deltaTime;
        gameObject.transform.Rotate(Vector3.forward, degrees);
    }
}
