using System.Collections.Generic;
using System.Linq;

namespace Data.Challenges
{
    /// <summary>
    /// A stored single player challenge game: its shots' scores in order, its start, its scoring
    /// mode and the pin's distance.
    /// </summary>
    public class ChallengeHistory
    {
        public List<float> AllShotScores;
        public string ChallengeStartTime;
        public ChallengeScoringModes ScoringMode;
        public float DistanceToPin;

        /// <summary>
        /// The game's score as the score card makes it: the total of the scores for points or
        /// cumulative scoring, else the least distance to the pin or the longest drive.
        /// </summary>
        public float GetBestScore(int subTypeId)
        {
            if (ScoringMode == ChallengeScoringModes.Cumulative || subTypeId == Activity.GetChallengesSubTypeForGameRulesType(CGameManager.GAME_RULES_TYPE.Bullseye))
                return AllShotScores.Where(s => s >= 0).Sum();
            var scores = AllShotScores.Where(s => s > 0).ToList();
            if (scores.Count == 0)
                return 0f;
            return subTypeId == Activity.GetChallengesSubTypeForGameRulesType(CGameManager.GAME_RULES_TYPE.ClosestToPin) ? scores.Min() : scores.Max();
        }
    }
}
