/*
 * Bag-mapping game contract: exposes game data and point setups, and takes an initial setup with
 * shot limits, gap targets and handedness, or later updates.
 */
using System.Collections.Generic;

public interface IBagMappingGameType : IGameImprovementGameType
{
    BagMappingGameData GameData { get; }
    IList<BagMappingPointSetup> PointSetups { get; }
    void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, float intendedGap, float gapTolerance, bool isLefty, List<BagMappingPointSetup> pointSetups);
    void SetupUpdated(List<BagMappingPointSetup> pointSetups, bool isLefty);
}
