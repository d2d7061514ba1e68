/*
 * Holds one row of performance results: field type, distance range, shots, and hit and miss counts
 * with accuracy. ToString gives a labelled single-line form and prints an empty shot count when
 * Shots is null.
 */
using System.Collections.Generic;
using Data;

public struct PerformanceData
{
    public PracticeAreaGameType GameType;
    public PracticeAreaFieldType FieldType;
    public float MinDistance;
    public float MaxDistance;
    public List<Shot> Shots;
    public int Hits;
    public int Misses;
    public float Accuracy;

    public override string ToString()
    {
        return string.Format("TARGET:{0}, MIN DISTANCE:{1}, MAX DISTANCE:{2}, SHOTS:{3}, HITS:{4}, MISSES:{5}, ACCURACY:{6}",
            FieldType, MinDistance, MaxDistance, Shots?.Count, Hits, Misses, Accuracy);
    }
}
