using System;
using System.Linq;

namespace Data
{
    [DataTable("Activity")]
    public class Activity : DataEntry
    {
        /// <summary>
        /// Private, so code outside this class cannot build an Activity around an id of its own.
        /// </summary>
        private Activity(int id) : base(id)
        {
        }

        [DataColumn("userId")]
        public User User { get; set; }

        [DataColumn("typeId")]
        public int TypeId { get; set; }

        [DataColumn("subTypeId")]
        public int SubTypeId { get; set; }

        [DataColumn("startDate")]
        public DateTime StartDate { get; set; }

        [DataColumn("endDate")]
        public DateTime EndDate { get; set; }

        [DataColumn("distanceToTarget")]
        public float DistanceToTarget { get; set; }

        [DataColumn("minTargetDistance")]
        public float MinTargetDistance { get; set; }

        [DataColumn("maxTargetDistance")]
        public float MaxTargetDistance { get; set; }

        [DataColumn("additionalData")]
        public string AdditionalData { get; set; }

        [DataColumn("gameModeFlag")]
        public int GameModeFlag { get; set; }

        [DataColumn("eventName")]
        public string EventName { get; set; }

        /// <summary>
        /// The sub-type of a challenge's activity: 200 and the rules type (Bag Mapping is 202).
        /// </summary>
        public static int GetChallengesSubTypeForGameRulesType(CGameManager.GAME_RULES_TYPE rulesType)
        {
            // The enum's integer value is added as is, so reordering GAME_RULES_TYPE changes the
            // sub-types of activities already stored.
            return 200 + (int)rulesType;
        }

        /// <summary>
        /// The stored shots of this activity, oldest first.
        /// </summary>
        public Shot[] Shots
        {
            // Each read runs a new query. Keep the array in a local rather than reading Shots in a
            // loop.
            get { return DatabaseManager.Select<Shot>("[activityId] = @p0 ORDER BY [id]", Id).ToArray(); }
        }
    }
}
