/*
 * Each frame, reorders the sibling markers under this object so that markers for nearer balls are
 * drawn over those for farther ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BallMarkersOrdering : MonoBehaviour {
    private Transform _mainCamera;

    private void Start() {
        _mainCamera = Camera.main.transform;
    }

    private void LateUpdate() {
        List<BallMarkerUGUI> ballMarkers = new List<BallMarkerUGUI>(transform.childCount);
        for (int i = 0; i < transform.childCount; i++) {
            BallMarkerUGUI ballMarker = transform.GetChild(i).GetComponent<BallMarkerUGUI>();
            // A marker whose ball is not set yet or was destroyed has no distance to order by.
            if (ballMarker != null && ballMarker.BallTransform != null) {
                ballMarkers.Add(ballMarker);
            }
        }

        // Farthest first, because later siblings render on top. Squared distance gives the same
        // order without a square root.
        ballMarkers = ballMarkers
            .OrderByDescending(t => (_mainCamera.position - t.BallTransform.position).sqrMagnitude)
            .ToList();

        // Moving the sorted markers to indices 0..n-1 shifts any skipped children behind them, so
        // those children end up drawn last.
        for (int i = 0; i < ballMarkers.Count; i++) {
            ballMarkers[i].transform.SetSiblingIndex(i);
        }
    }
}
