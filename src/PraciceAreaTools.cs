/*
 * Turns stored shots into PerformanceData summaries for the performance screens.
 * GetPerformanceDatas splits activities by whether their minimum and maximum target distances are
 * near-equal. Fixed-distance shots are grouped by game type, target field, club and whole-number
 * distance. Randomizer shots are grouped only by game type and target field. Each non-empty group
 * becomes one PerformanceData through GetPerformance, and deleted shots are dropped before any
 * grouping.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;

public static class PraciceAreaTools
{
    /// <summary>
    /// Requires a non-empty list, because the first shot supplies the distances and Count is the
    /// divisor. Only ChallengeScoreDetail == 1 counts as a hit. For example, 3 hits in 4 shots
    /// gives 1 miss and an accuracy of 0.75.
    /// </summary>
    public static PerformanceData GetPerformance(List<Shot> shotList, int fieldTypeIdx, string activityAdditionalData)
    {
        int hitCount = shotList.Count(shotData => shotData.ChallengeScoreDetail == 1);
        int missCount = shotList.Count - hitCount;
        var extraData = new JSONObject(activityAdditionalData);
        string activityType = string.Empty;
        // The JSON "GameType" field names a PracticeAreaGameType member. When the field is missing
        // or empty, PracticeGreens is kept, and a name that is not a member makes Enum.Parse
        // throw.
        extraData.GetField(ref activityType, "GameType");
        PracticeAreaGameType gameType = PracticeAreaGameType.PracticeGreens;

        if (!string.IsNullOrEmpty(activityType))
        {
            gameType = (PracticeAreaGameType)Enum.Parse(typeof(PracticeAreaGameType), activityType);
        }

        return new PerformanceData
        {
            FieldType = fieldTypeIdx.FromIndexToPracticeAreaField(),
            MinDistance = shotList[0].Activity.MinTargetDistance,
            MaxDistance = shotList[0].Activity.MaxTargetDistance,
            Shots = new List<Shot>(shotList),
            Hits = hitCount,
            Misses = missCount,
            Accuracy = (float)hitCount / shotList.Count,
            GameType = gameType
        };
    }

    public static List<Shot> WithoutDeletedShots(IEnumerable<Shot> shotList)
    {
        return shotList.Where(shotData => !shotData.IsDeleted).ToList();
    }

    public static List<PerformanceData> GetPerformanceDatas(IEnumerable<Activity> activities)
    {
        var performanceList = new List<PerformanceData>();

        // NearEquals with argument 4 decides fixed distance. The opposite test below sends every
        // other activity to the randomizer path, so each activity lands in exactly one path.
        List<Shot> fixedDistanceShots = activities.Where(a => a.MinTargetDistance.NearEquals(a.MaxTargetDistance, 4))
                                        .SelectMany(a => a.Shots)
                                        .ToList();

        FillPerformanceForStandardMode(fixedDistanceShots, performanceList);
        
        List<Shot> randomizerShots = activities.Where(a => !a.MinTargetDistance.NearEquals(a.MaxTargetDistance, 4))
                                         .SelectMany(a => a.Shots)
                                         .ToList();
        FillPerformanceForRandomizerMode(randomizerShots, performanceList);
        return performanceList;
    }

    private static void FillPerformanceForStandardMode(List<Shot> shots, List<PerformanceData> performanceToFill)
    {
        // Maps each field type's underlying int (the stored SubTypeId) to its list index for
        // SplitShotsByTargetField.
        Dictionary<int, int> activitySubTypeToIndexMap = new Dictionary<int, int>();
        foreach (PracticeAreaFieldType fieldType in Enum.GetValues(typeof(PracticeAreaFieldType)))
        {
            activitySubTypeToIndexMap.Add((int)fieldType, fieldType.ToIndex());
        }
        Dictionary<string, List<Shot>> shotsGameType =
            SplitShotsByGameType(WithoutDeletedShots(shots));
        //For each game type split the shoots by fieldTpe
        foreach (var gameType in shotsGameType)
        {
            //split by target field
            List<List<Shot>> groupedList = SplitShotsByTargetField(gameType.Value, activitySubTypeToIndexMap);
            //split by club name
            foreach (List<Shot> groupedByTargetField in groupedList)
            {
                // Field slots with no shots stay null and are skipped.
                if (groupedByTargetField == null) continue;

                Dictionary<string, List<Shot>> shotsSplitByClubName = SplitShotsByClubName(groupedByTargetField);

                //split by distance
                foreach (var shotsOfClub in shotsSplitByClubName)
                {
                    // Each group here is non-empty, which meets GetPerformance's need for a first
                    // shot.
                    Dictionary<int, List<Shot>> shotsSplitByDistanceAndClub = SplitShotsByDistance(shotsOfClub.Value);

                    foreach (var shotsByDistanceGroup in shotsSplitByDistanceAndClub)
                    {
                        // The game-type key is the unescaped additional data, which GetPerformance
                        // parses again for its GameType field.
                        PerformanceData performance = GetPerformance(
                             shotsByDistanceGroup.Value,
                             ((PracticeAreaFieldType)shotsByDistanceGroup.Value[0].Activity.SubTypeId).ToIndex(),
                             gameType.Key);
                        performanceToFill.Add(performance);
                    }
                }
            }
        }
    }

    private static void FillPerformanceForRandomizerMode(List<Shot> shots, List<PerformanceData> performanceToFill)
    {
        Dictionary<int, int> activitySubTypeToIndexMap = new Dictionary<int, int>();
        foreach (PracticeAreaFieldType fieldType in Enum.GetValues(typeof(PracticeAreaFieldType)))
        {
            activitySubTypeToIndexMap.Add((int)fieldType, fieldType.ToIndex());
        }

        Dictionary<string, List<Shot>> shotsGameType = SplitShotsByGameType(WithoutDeletedShots(shots));
        //For each game type split the shoots by fieldTpe
        foreach (var gameType in shotsGameType)
        {
            List<List<Shot>> groupedList = SplitShotsByTargetField(gameType.Value, activitySubTypeToIndexMap);
            foreach (List<Shot> groupedByTargetField in groupedList)
            {
                // Slots with no shots stay null and are skipped.
                if (groupedByTargetField == null) continue;

                PerformanceData performance = GetPerformance(
                       groupedByTargetField,
                       ((PracticeAreaFieldType)groupedByTargetField[0].Activity.SubTypeId).ToIndex(),
                       gameType.Key);
                performanceToFill.Add(performance);
            }
        }
    }

    //Splits shots by the game type defined in the activity's additional data
    public static Dictionary<string, List<Shot>> SplitShotsByGameType(List<Shot> shotList)
    {
        Dictionary<string, List<Shot>> output = new Dictionary<string, List<Shot>>();
        foreach (Shot shot in shotList)
        {
            // Shots whose activity has no additional data share the key "Empty".
            string key = "Empty";
            if (!string.IsNullOrEmpty(shot.Activity.AdditionalData))
            {
                // Escaped quotes are unescaped, so \"GameType\" and "GameType" give the same key
                // and the same group.
                key = shot.Activity.AdditionalData.Replace("\\\"", "\"");
            }

            if (!output.ContainsKey(key))
            {
                output.Add(key, new List<Shot>());
            }

            output[key].Add(shot);
        }

        return output;
    }

    public static List<List<Shot>> SplitShotsByTargetField(List<Shot> shotList, Dictionary<int, int> activitySubTypeToIndexMap)
    {
        // One slot per field type, pre-filled with null. Unused slots stay null, and callers skip
        // them.
        int count = activitySubTypeToIndexMap.Count;
        var splitList = new List<List<Shot>>(count);
        for (int i = 0; i < count; i++)
        {
            splitList.Add(null);
        }

        foreach (Shot shot in shotList)
        {
            // A SubTypeId missing from the map throws KeyNotFoundException.
            int key = activitySubTypeToIndexMap[shot.Activity.SubTypeId];
            if (splitList[key] != null)
            {
                splitList[key].Add(shot);
            }
            else
            {
                splitList[key] = new List<Shot>() { shot };
            }
        }
        return splitList;
    }

    public static Dictionary<string, List<Shot>> SplitShotsByClubName(List<Shot> shotList)
    {
        Dictionary<string, List<Shot>> output = new Dictionary<string, List<Shot>>();
        foreach (Shot shot in shotList)
        {
            if (!output.ContainsKey(shot.ClubName))
            {
                output.Add(shot.ClubName, new List<Shot>() { shot });
            }
            else
            {
                output[shot.ClubName].Add(shot);
            }
        }
        return output;
    }

    public static Dictionary<int, List<Shot>> SplitShotsByDistance(List<Shot> shotList)
    {
        Dictionary<int, List<Shot>> output = new Dictionary<int, List<Shot>>();
        foreach (Shot shot in shotList)
        {
            // The cast truncates, so 149.2 and 149.9 both fall into group 149.
            int distance = (int)shot.Activity.DistanceToTarget;
            if (!output.ContainsKey(distance))
            {
                output.Add(distance, new List<Shot>() { shot });
            }
            else
            {
                output[distance].Add(shot);
            }
        }
        return output;
    }
}
