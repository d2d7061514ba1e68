/*
 * Holds a serializable wedge matrix setup: shot counts, handedness, carry or total, club ids and
 * swing types. It also provides a default preset and an ordered equality check.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class WedgeMatrixSetupPreset : ISetupPreset, IEquatable<WedgeMatrixSetupPreset>
{
    public string PresetName { get; set; }
    public int ShotsPerPoint { get; set; }
    public int BestShotsSelected { get; set; }
    public bool IsLefty { get; set; }
    public bool IsTotal { get; set; }

    public List<string> Clubs { get; set; }
    public List<SwingTypes> SwingTypeList { get; set; }
    /// <summary>
    /// The default uses the unique ids of the clubs found by the names LW, SW, GW and PW, plus four
    /// swing types from quarter to full.
    /// </summary>
    public static WedgeMatrixSetupPreset GetDefault()
    {
        return new WedgeMatrixSetupPreset
        {
            PresetName = "DEFAULT",
            ShotsPerPoint = 5,
            BestShotsSelected = 5,
            IsLefty = false,
            IsTotal = true,

            Clubs = new List<string>() { Club.GetClubInfoByName("LW").UniqueId, Club.GetClubInfoByName("SW").UniqueId, Club.GetClubInfoByName("GW").UniqueId, Club.GetClubInfoByName("PW").UniqueId },
            SwingTypeList = new List<SwingTypes>() { SwingTypes.OneQuarter, SwingTypes.Half, SwingTypes.ThreeQuarters, SwingTypes.Full }
        };
    }

    /// <summary>
    /// PresetName and IsTotal take no part, so presets that differ only in those compare equal.
    /// </summary>
    public bool Equals(WedgeMatrixSetupPreset other)
    {
        bool isEqual = (Clubs.Count == other.Clubs.Count) && (ShotsPerPoint == other.ShotsPerPoint) && (BestShotsSelected == other.BestShotsSelected) && (IsLefty == other.IsLefty);
        if (!isEqual)
        {
            return false;
        }

        if (Clubs.Count != other.Clubs.Count || SwingTypeList.Count != other.SwingTypeList.Count)
        {
            return false;
        }
        // Clubs and swing types are compared in order, so the same clubs listed in a different
        // order are unequal.
        for (int i = 0; i < Clubs.Count; i++)
        {
            isEqual = isEqual && (Clubs[i] == other.Clubs[i]);
        }
        for (int i = 0; i < SwingTypeList.Count; i++)
        {
            isEqual = isEqual && (SwingTypeList[i] == other.SwingTypeList[i]);
        }

        return isEqual;
    }
}
