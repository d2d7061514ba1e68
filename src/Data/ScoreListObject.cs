using System;

namespace Data
{
    /// <summary>
    /// One row of a challenge's top scores.
    /// </summary>
    public class ScoreListObject
    {
        public DateTime date;
        public float distanceToPin;
        public float highScore;
    }
}
