using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Data.Challenges;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// The local store: a SQLite file under Application.persistentDataPath. Each [DataTable] entry
    /// class is a table whose columns are its [DataColumn] properties (an entry-typed property is
    /// stored as the entry's id); DBQueries' CREATE statements make the other tables.
    /// </summary>
    public static class DatabaseManager
    {
        const string FileName = "database.db";
        /// <summary>
        /// Held while the store is used, as work run on a worker thread uses it too.
        /// </summary>
        internal static readonly object Gate = new object();
        static SqliteConnection _connection;
        static string _path;

        /// <summary>
        /// The open connection to the file of the current persistent data path; a new path opens
        /// that file (making its tables) and drops the entries of the old one.
        /// </summary>
        internal static SqliteConnection Connection
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, FileName);
                if (_connection != null && path == _path)
                    return _connection;

                _connection?.Dispose();
                DataEntry.ClearInstances();
                Directory.CreateDirectory(Application.persistentDataPath);
                _path = path;
                _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
                _connection.Open();
                CreateTables();
                return _connection;
            }
        }

        static void CreateTables()
        {
            foreach (var field in typeof(DBQueries).GetFields().Where(f => f.IsLiteral && ((string)f.GetValue(null)).StartsWith("CREATE", StringComparison.OrdinalIgnoreCase)))
                Execute((string)field.GetValue(null));

            foreach (var type in typeof(DataEntry).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(DataEntry)) && GetTable(t) != null))
            {
                var columns = GetColumns(type).Select(c =>
                {
                    var attribute = GetColumnAttribute(c.Value);
                    return string.Format("[{0}] {1}{2}{3}{4}", c.Key, GetSqlType(c.Value.PropertyType),
                        attribute.IsPrimaryKey ? " PRIMARY KEY" : "", attribute.IsAutoincrement ? " AUTOINCREMENT" : "",
                        attribute.DefaultValue != null ? " DEFAULT " + Convert.ToString(attribute.DefaultValue, CultureInfo.InvariantCulture) : "");
                });
                Execute(string.Format("CREATE TABLE if not exists [{0}] ({1})", GetTable(type), string.Join(", ", columns)));
            }
        }

        static string GetSqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(float) || type == typeof(double))
                return "REAL";
            if (type.IsPrimitive || type.IsEnum || type.IsSubclassOf(typeof(DataEntry)))
                return "INTEGER";
            return "TEXT";
        }

        internal static string GetTable(Type type)
        {
            return ((DataTableAttribute)Attribute.GetCustomAttribute(type, typeof(DataTableAttribute)))?.Name;
        }

        static DataColumnAttribute GetColumnAttribute(PropertyInfo property)
        {
            return (DataColumnAttribute)Attribute.GetCustomAttribute(property, typeof(DataColumnAttribute), true);
        }

        /// <summary>
        /// The type's columns by name, the primary key first.
        /// </summary>
        internal static Dictionary<string, PropertyInfo> GetColumns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => GetColumnAttribute(p) != null)
                .OrderBy(p => GetColumnAttribute(p).IsPrimaryKey ? 0 : 1)
                .ToDictionary(p => GetColumnAttribute(p).Name, p => p);
        }

        /// <summary>
        /// A property's value as it is stored: an entry as its id, a date as round-trip text, other
        /// objects as JSON.
        /// </summary>
        internal static object ToDbValue(object value)
        {
            if (value == null)
                return null;
            if (value is DataEntry entry)
                return entry.Id;
            if (value is DateTime date)
                return date.ToString("o", CultureInfo.InvariantCulture);
            if (value is Enum)
                return Convert.ToInt64(value);
            if (value is string || value.GetType().IsPrimitive)
                return value;
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// True for a column whose values are kept as JSON text.
        /// </summary>
        internal static bool IsJsonColumn(PropertyInfo property)
        {
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            return !(type == typeof(string) || type == typeof(DateTime) || type.IsPrimitive || type.IsEnum || type.IsSubclassOf(typeof(DataEntry)));
        }

        internal static object FromDbValue(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsSubclassOf(typeof(DataEntry)))
                return DataEntry.GetInstance(type, Convert.ToInt32(value));
            if (type == typeof(DateTime))
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(string) || type.IsPrimitive)
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return JsonConvert.DeserializeObject(value.ToString(), type);
        }

        static SqliteCommand Command(string sql, params object[] values)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, ToDbValue(values[i]) ?? DBNull.Value);
            return command;
        }

        static void Execute(string sql, params object[] values)
        {
            lock (Gate)
            using (var command = Command(sql, values))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Fills the entry's properties from its row, if it has one.
        /// </summary>
        internal static void Load(DataEntry entry)
        {
            var columns = GetColumns(entry.GetType());
            var row = new Dictionary<string, object>();
            lock (Gate)
            using (var command = Command(string.Format("SELECT * FROM [{0}] WHERE [{1}] = @p0", GetTable(entry.GetType()), columns.Keys.First()), entry.Id))
            using (var reader = command.ExecuteReader())
                if (reader.Read())
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.GetValue(i);
            foreach (var value in row)
            {
                PropertyInfo property;
                if (columns.TryGetValue(value.Key, out property) && property.CanWrite)
                    property.SetValue(entry, FromDbValue(value.Value, property.PropertyType));
            }
        }

        /// <summary>
        /// The entries of T whose rows match the condition (SQL with @p0, @p1... for the values).
        /// </summary>
        internal static List<T> Select<T>(string condition, params object[] values) where T : DataEntry
        {
            var ids = new List<int>();
            lock (Gate)
            using (var command = Command(string.Format("SELECT [{0}] FROM [{1}] WHERE {2}", GetColumns(typeof(T)).Keys.First(), GetTable(typeof(T)), condition), values))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    ids.Add(reader.GetInt32(0));
            return ids.Select(DataEntry.GetInstance<T>).ToList();
        }

        /// <summary>
        /// Practice is the range session and the practice area (type 101); a challenge's or a
        /// game-improvement mode's activity has sub-type 200 and up (200 and its rules type).
        /// </summary>
        const string Practice = "([typeId] = 101 OR [subTypeId] < 200)";

        public static DataPoint[] GetReportForPractice()
        {
            return Report(Practice);
        }

        public static DataPoint[] GetReportForChallenge()
        {
            return Report("NOT " + Practice);
        }

        public static DataPoint[] GetReportForAll()
        {
            return Report("1");
        }

        internal static DataSummary GetActivitiesReportForPractice()
        {
            return Summary(Practice);
        }

        internal static DataSummary GetActivitiesReportForNonPractice()
        {
            return Summary("NOT " + Practice);
        }

        /// <summary>
        /// The logged-in user's activities that match the condition, not deleted and holding shots (a
        /// session left without a shot, or only opening a game mode's activity, is not counted).
        /// </summary>
        static List<Activity> UserActivities(string condition)
        {
            return Select<Activity>("[userId] = @p0 AND [isDeleted] = 0 AND EXISTS (SELECT 1 FROM [Shot] WHERE [Shot].[activityId] = [Activity].[id]) AND "
                + condition, LoginManager.CurrentUserData);
        }

        static DataPoint[] Report(string condition)
        {
            return UserActivities(condition).Select(a => new DataPoint { Start = a.StartDate, End = a.EndDate }).ToArray();
        }

        /// <summary>
        /// The activities' count, and their time in seconds; one not ended yet adds no time.
        /// </summary>
        static DataSummary Summary(string condition)
        {
            var activities = UserActivities(condition);
            return new DataSummary
            {
                Count = activities.Count,
                Time = (float)activities.Where(a => a.EndDate > a.StartDate).Sum(a => (a.EndDate - a.StartDate).TotalSeconds)
            };
        }

        /// <summary>
        /// The activity's shots that are not deleted, as flights, oldest first.
        /// </summary>
        public static TFlightData[] GetHistoryShotsAsFlightData(int activityId)
        {
            var converter = new Converters.ShotFlightDataConverter();
            return Select<Shot>("[activityId] = @p0 AND [isDeleted] = 0 ORDER BY [id]", activityId).Select(s => converter.Convert(s)).ToArray();
        }

        /// <summary>
        /// The user's shots hit with the user club that are not deleted, as flights.
        /// </summary>
        public static List<TFlightData> GetUserClubShotsAsFlightData(int userId, int userClubId)
        {
            var converter = new Converters.ShotFlightDataConverter();
            return Select<Shot>("[isDeleted] = 0 AND [activityId] IN (SELECT [id] FROM [Activity] WHERE [userId] = @p0)", userId)
                .Where(s => s.ClubInfo.UserClubId == userClubId).Select(s => converter.Convert(s)).ToList();
        }

        public enum QueryAggregateFunc { MIN, MAX, SUM }

        /// <summary>
        /// The logged-in player's single player games of the challenge (by its sub-type) played with
        /// this scoring, best first: each game's score (its shots' scores aggregated), start and pin
        /// distance.
        /// </summary>
        public static List<ScoreListObject> GetTopScores(int subTypeId, int count, QueryAggregateFunc func, ChallengeScoringModes scoringMode, bool isDescending)
        {
            return ChallengeGames(subTypeId, count, func, scoringMode, isDescending)
                .Select(g => new ScoreListObject { date = g.Item1.StartDate, distanceToPin = g.Item1.DistanceToTarget, highScore = g.Item2 }).ToList();
        }

        public static ChallengeTopScore[] GetChallengeTopScores(int subTypeId, int count, QueryAggregateFunc func, ChallengeScoringModes scoringMode, bool isAscending)
        {
            return ChallengeGames(subTypeId, count, func, scoringMode, !isAscending)
                .Select(g => new ChallengeTopScore { Score = g.Item2, Date = g.Item1.StartDate.ToString("s"), DistanceToPin = g.Item1.DistanceToTarget }).ToArray();
        }

        public static ChallengeHistory GetChallengeHistory(int activityId, int subTypeId)
        {
            Activity game = ChallengeGame(activityId, subTypeId);
            return new ChallengeHistory
            {
                AllShotScores = GameShots(game.Id).Select(s => s.Score).ToList(), ChallengeStartTime = game.StartDate.ToString("s"),
                ScoringMode = ScoringModeOf(game), DistanceToPin = game.DistanceToTarget
            };
        }

        /// <summary>
        /// The game's players (named on their shots), in the order they first played.
        /// </summary>
        public static ChallengeEventHistory GetChallengeEventHistory(int activityId, int subTypeId)
        {
            Activity game = ChallengeGame(activityId, subTypeId);
            var players = new Dictionary<string, Tuple<PLAYER, List<float>>>();
            foreach (Shot shot in GameShots(game.Id))
            {
                if (!players.TryGetValue(shot.EventPlayer, out var player))
                    players[shot.EventPlayer] = player = Tuple.Create(new PLAYER(players.Count, shot.EventPlayer, shot.EventPlayer.Substring(0, 1), false, true, null, default(Color), shot.EventPlayerEmail), new List<float>());
                player.Item2.Add(shot.Score);
            }
            return new ChallengeEventHistory { PlayersData = players, DistanceToPin = game.DistanceToTarget, ScoringMode = ScoringModeOf(game), EventName = game.EventName };
        }

        public static int GetActivityGameModeFlag(int activityId)
        {
            return DataEntry.GetInstance<Activity>(activityId).GameModeFlag;
        }

        static Activity ChallengeGame(int activityId, int subTypeId)
        {
            return Select<Activity>("[id] = @p0 AND [subTypeId] = @p1", activityId, subTypeId).First();
        }

        static List<Shot> GameShots(int activityId)
        {
            return Select<Shot>("[activityId] = @p0 AND [isDeleted] = 0 ORDER BY [id]", activityId);
        }

        /// <summary>
        /// A challenge keeps its scoring mode in its activity's additional data (JSON, quotes escaped).
        /// </summary>
        static ChallengeScoringModes ScoringModeOf(Activity game)
        {
            var data = JObject.Parse(game.AdditionalData.Replace("\\\"", "\""));
            return (ChallengeScoringModes)Enum.Parse(typeof(ChallengeScoringModes), (string)data[ChallengeGameBehaviour.ScoringModeKey]);
        }

        static IEnumerable<Tuple<Activity, float>> ChallengeGames(int subTypeId, int count, QueryAggregateFunc func, ChallengeScoringModes scoringMode, bool isDescending)
        {
            var games = Select<Activity>("[userId] = @p0 AND [subTypeId] = @p1 AND [gameModeFlag] = @p2 AND [isDeleted] = 0 AND [additionalData] IS NOT NULL",
                    LoginManager.CurrentUserData, subTypeId, (int)GameModeFlags.Regular)
                .Where(a => ScoringModeOf(a) == scoringMode)
                .Select(a => Tuple.Create(a, GameShots(a.Id).Select(s => s.Score).ToList())).Where(g => g.Item2.Count > 0)
                .Select(g => Tuple.Create(g.Item1, func == QueryAggregateFunc.MIN ? g.Item2.Min() : func == QueryAggregateFunc.MAX ? g.Item2.Max() : g.Item2.Sum()));
            return (isDescending ? games.OrderByDescending(g => g.Item2) : games.OrderBy(g => g.Item2)).Take(count);
        }

        public static void InsertOrUpdate<T>(T entry) where T : DataEntry
        {
            var columns = GetColumns(entry.GetType());
            Execute(string.Format("INSERT OR REPLACE INTO [{0}] ([{1}]) VALUES ({2})", GetTable(entry.GetType()), string.Join("], [", columns.Keys),
                string.Join(", ", columns.Keys.Select((c, i) => "@p" + i))), columns.Values.Select(p => p.GetValue(entry)).ToArray());
        }

        /// <summary>
        /// Writes the entry's columns to its stored row; an entry not stored yet is left unstored.
        /// </summary>
        public static void Update<T>(T entry) where T : DataEntry
        {
            var columns = GetColumns(entry.GetType());
            Execute(string.Format("UPDATE [{0}] SET {1} WHERE [{2}] = @p0", GetTable(entry.GetType()),
                string.Join(", ", columns.Keys.Skip(1).Select((c, i) => string.Format("[{0}] = @p{1}", c, i + 1))), columns.Keys.First()),
                columns.Values.Select(p => p.GetValue(entry)).ToArray());
        }

        public static UserLoginData GetUserLoginDataByNickName(string nickName)
        {
            return GetUserLoginData("[nickName] = @p0 COLLATE NOCASE", nickName);
        }

        public static UserLoginData GetUserLoginDataByDalvirelId(string dalviRelId)
        {
            return GetUserLoginData("[dalviRelId] = @p0", dalviRelId);
        }

        public static UserLoginData GetUserLoginDataByCustomerId(int customerId)
        {
            return GetUserLoginData("[customerId] = @p0", customerId);
        }

        static UserLoginData GetUserLoginData(string condition, object value)
        {
            return Select<User>(condition, value).Select(u => new UserLoginData { Id = u.Id, SessionToken = u.SessionToken }).FirstOrDefault();
        }

        public static string GetUserDexterity(int userId)
        {
            return Select<User>("[id] = @p0", userId).FirstOrDefault()?.Dexterity;
        }

        /// <summary>
        /// True when the store was already marked as of version 1.8.7; marks it so. Nothing kept
        /// by this store predates that version, so there is nothing to move.
        /// </summary>
        public static bool CheckMigration_1_8_7_IsDone(int customerId, string dalviRelId)
        {
            lock (Gate)
            using (var command = Command("SELECT COUNT(*) FROM [Version] WHERE [VersionId] = @p0", "1.8.7"))
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return true;
            Execute("INSERT INTO [Version] ([VersionId]) VALUES (@p0)", "1.8.7");
            return false;
        }

        public static Friend GetFriend(int masterUserId, int userId)
        {
            return Select<Friend>("[masterUserId] = @p0 AND [userId] = @p1", masterUserId, userId).FirstOrDefault();
        }

        public static List<Friend> GetFriendList(int masterUserId)
        {
            return Select<Friend>("[masterUserId] = @p0", masterUserId);
        }

        /// <summary>
        /// The user's bags and clubs with changes not yet on the server.
        /// </summary>
        public static DataEntry[] GetDirtyEquipment(int userId)
        {
            return Select<UserBag>("[userId] = @p0 AND [isDirty] = 1", userId).Cast<DataEntry>()
                .Concat(Select<UserClub>("[userId] = @p0 AND [isDirty] = 1", userId)).ToArray();
        }

        public static List<UserBag> GetUserBags(int userId)
        {
            return Select<UserBag>("[userId] = @p0 AND [isDeleted] = 0", userId);
        }

        public static List<UserClub> GetUserClubs(int userId)
        {
            return Select<UserClub>("[userId] = @p0 AND [isDeleted] = 0", userId);
        }

        /// <summary>
        /// The user's club of this type id, brand and model (ignoring case; null matches empty), deleted or not.
        /// </summary>
        public static UserClub GetUserClub(int userId, string clubTypeId, string brand, string model)
        {
            return Select<UserClub>("[userId] = @p0 AND [clubTypeId] = @p1 AND IFNULL([clubBrand], '') = @p2 COLLATE NOCASE AND IFNULL([clubModel], '') = @p3 COLLATE NOCASE",
                userId, clubTypeId, brand ?? "", model ?? "").FirstOrDefault();
        }

        public static void MarkUserClubsAsDeleted(int userId)
        {
            foreach (var club in Select<UserClub>("[userId] = @p0", userId))
            {
                club.IsDeleted = true;
                Update(club);
            }
        }

        /// <summary>
        /// The last date the app was online and the days it may be used offline since; with no date
        /// stored yet, the count starts now.
        /// </summary>
        public static void GetOfflineUseInfo(out DateTime start, out int maxDays)
        {
            lock (Gate)
            using (var command = Command("SELECT [lastOnlineDate], [offlineDaysTimeout] FROM [OfflineUse]"))
            using (var reader = command.ExecuteReader())
                if (reader.Read())
                {
                    start = (DateTime)FromDbValue(reader.GetValue(0), typeof(DateTime));
                    maxDays = reader.GetInt32(1);
                    return;
                }
            UpdateLastOnlineDate(DateTime.Now);
            GetOfflineUseInfo(out start, out maxDays);
        }

        public static void UpdateLastOnlineDate(DateTime date)
        {
            lock (Gate)
            using (var command = Command("UPDATE [OfflineUse] SET [lastOnlineDate] = @p0", date))
                if (command.ExecuteNonQuery() == 0)
                    Execute("INSERT INTO [OfflineUse] ([lastOnlineDate]) VALUES (@p0)", date);
        }

        /// <summary>
        /// The id after the highest id of T, stored or held by an entry not stored yet.
        /// </summary>
        public static int GetAvailableId<T>() where T : DataEntry
        {
            lock (Gate)
            using (var command = Command(string.Format("SELECT IFNULL(MAX([{0}]), 0) FROM [{1}]", GetColumns(typeof(T)).Keys.First(), GetTable(typeof(T)))))
                return Math.Max(Convert.ToInt32(command.ExecuteScalar()), DataEntry.MaxInstanceId(typeof(T))) + 1;
        }
    }
}
