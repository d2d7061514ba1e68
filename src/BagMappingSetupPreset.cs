  /*
   * Holds a bag-mapping setup preset, made up of name, shot counts, handedness, gap settings and
   * an ordered list of club ids, with a default preset and value equality over the settings.
   */
  using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
    public class BagMappingSetupPreset : ISetupPreset, System.IEquatable<BagMappingSetupPreset>
    {
        public string PresetName { get; set; }
        public int ShotsPerPoint { get; set; }
        public int BestShotsSelected { get; set; }
        public bool IsLefty { get; set; }
        public float IntendedGap { get; set; }
        public float GapTolerance { get; set; }
        public List<string> Clubs { get; set; }

        /// <summary>
        /// The default has 13 club slots, all set to the undefined club id, 5 shots per point with
        /// all 5 kept, a gap of 7 and a tolerance of 2.
        /// </summary>
        public static BagMappingSetupPreset GetDefault()
        {
            return new BagMappingSetupPreset
            {
                PresetName = "DEFAULT",
                ShotsPerPoint = 5,
                BestShotsSelected = 5,
                IsLefty = false,
                IntendedGap = 7f,
                GapTolerance = 2.0f,
                Clubs = new List<string>
                {
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId,
                    Club.UndefinedClubInfo.UniqueId
                }
            };
        }

        /// <summary>
        /// PresetName is not compared, so presets with different names but the same settings are
        /// equal; floats are compared exactly, and clubs must match position by position.
        /// </summary>
        public bool Equals(BagMappingSetupPreset other)
        {
            var result = Clubs.Count == other.Clubs.Count &&
                         ShotsPerPoint == other.ShotsPerPoint &&
                         BestShotsSelected == other.BestShotsSelected &&
                         IsLefty == other.IsLefty &&
                         IntendedGap == other.IntendedGap &&
                         GapTolerance == other.GapTolerance;

            // Returning on a count mismatch also keeps the loop from indexing past the shorter
            // list.
            if (!result)
            {
                return false;
            }

            for (int i = 0; i < Clubs.Count; i++)
            {
                result = result && Clubs[i] == other.Clubs[i];
            }

            return result;
        }
    }
