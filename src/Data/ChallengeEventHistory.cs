using System;
using System.Collections.Generic;

namespace Data.Challenges
{
    /// <summary>
    /// A stored multiplayer or event challenge game: each player (by name, in the order they
    /// played) with their shots' scores, the pin's distance, the scoring mode and the event's name.
    /// </summary>
    public class ChallengeEventHistory
    {
        public Dictionary<string, Tuple<PLAYER, List<float>>> PlayersData;
        public float DistanceToPin;
        public ChallengeScoringModes ScoringMode;
        public string EventName;
    }
}
