/*
 * Wedge-matrix game contract: exposes game data and point setups, and takes a setup with shot
 * limits, handedness and a total flag, or later updates.
 */
using System.Collections.Generic;

public interface IWedgeMatrixGameType : IGameImprovementGameType
{
    WedgeMatrixGameData GameData { get; }
    IList<WedgeMatrixPointSetup> PointSetups { get; }
    void SetupCompleted(int maxShotsPerPoint, int maxBestShotsSelected, bool isLefty, bool isTotal, List<WedgeMatrixPointSetup> pointSetups);
    void SetupUpdated(List<WedgeMatrixPointSetup> pointSetups, bool isLefty, bool isTotal);
}
