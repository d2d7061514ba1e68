/*
 * Plots a list of points as a polyline on this object's LineRenderer. X is scaled so the points
 * spread across xScale units, and Y is scaled so maxYValue maps to yScale. Points are sorted by X
 * before drawing so the line runs left to right. Nothing is drawn for an empty list or a
 * non-positive time span. DataPoint and DataSummary are plain data holders.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class StatsGraph : MonoBehaviour
{
    public float lineWidth = .02f;

    private const int xScale = 1754;
    private const int yScale = 862;

    public void CreateGraph(List<Vector2> points, TimeSpan timeSpan, int maxYValue)
    {
        if(points.Count > 0 && timeSpan.TotalSeconds > 0)
        {
            double value = timeSpan.TotalHours;
            if(value == Mathf.Infinity)
            {
                Debug.LogError("Number calculated too large to use.");
            }
            List<Vector3> vPoints = new List<Vector3>();

            // The X step is xScale divided by the point count, e.g. 4 points give 438.5;
            // subtracting half a step puts point.x=1 at 219.25.
            float xOffset = (float)xScale / points.Count;
            float leftMostOffset = xOffset / 2; //Offset by half of an xoffset so graph can start from top left

            // Y scales linearly, e.g. maxYValue 10 gives 86.2 per unit, so y=10 lands at 862.
            float yOffset = (float)yScale / maxYValue;
            foreach(Vector2 point in points)
            {
                float xVal = (xOffset * point.x) - leftMostOffset;
                float yVal = yOffset * point.y;
                Vector3 scaled = new Vector3(xVal, yVal, 0);
                vPoints.Add(scaled);
            }

            //Sort points so graph doesn't fold onto its self
            bool isSorting = true;
            // Bubble sort on X: passes repeat until one makes no swap, and points with equal X
            // keep their relative order.
            while (isSorting)
            {
                bool swapped = false;
                for (int i = 1; i < vPoints.Count; i++)
                {
                    if (vPoints[i - 1].x > vPoints[i].x)
                    {
                        Vector3 temp = vPoints[i];
                        vPoints[i] = vPoints[i - 1];
                        vPoints[i - 1] = temp;
                        swapped = true;
                    }
                }
                //No swaps means sorting complete.
                if (!swapped)
                {
                    isSorting = false;
                }
            }


            LineRenderer lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.positionCount = vPoints.Count;
            lineRenderer.sortingLayerName = "Forest"; //Set so will render on top
            lineRenderer.SetPositions(vPoints.ToArray());
        }
    }
}

public class DataPoint
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
}

class DataSummary
{
    public float Time { get; set; }
    public int Count { get; set; }
}
