/*
 * Callback signature for passing a ball's Unity physics collision to listeners.
 */
using UnityEngine;

public delegate void BallHasCollidedEventHandler (Collision collision);
