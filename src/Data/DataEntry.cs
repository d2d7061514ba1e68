using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data
{
    /// <summary>
    /// A row of a [DataTable] class. One instance per type and id lives in memory, so callers can
    /// compare entries by reference; its [DataColumn] properties are what DatabaseManager stores.
    /// </summary>
    public abstract class DataEntry
    {
        static readonly Dictionary<(Type, int), DataEntry> _instances = new Dictionary<(Type, int), DataEntry>();
        readonly int _id;

        protected DataEntry(int id)
        {
            _id = id;
        }

        [DataColumn("id", true, true)]
        public virtual int Id { get { return _id; } }

        [DataColumn("isDirty")]
        public bool IsDirty { get; set; }

        [DataColumn("isSynchronized")]
        public bool IsSynchronized { get; set; }

        [DataColumn("isOnServer")]
        public bool IsOnServer { get; set; }

        [DataColumn("isReadyToBeSynchronized")]
        public bool IsReadyToBeSynchronized { get; set; }

        [DataColumn("isDeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The one instance of T with this id: made through T's private (int) constructor the first
        /// time and filled from its stored row, if there is one.
        /// </summary>
        public static T GetInstance<T>(int id) where T : DataEntry
        {
            return (T)GetInstance(typeof(T), id);
        }

        internal static DataEntry GetInstance(Type type, int id)
        {
            lock (DatabaseManager.Gate)
            {
                var connection = DatabaseManager.Connection;
                DataEntry entry;
                if (_instances.TryGetValue((type, id), out entry))
                    return entry;

                entry = (DataEntry)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { id }, null);
                _instances[(type, id)] = entry;
                DatabaseManager.Load(entry);
                return entry;
            }
        }

        /// <summary>
        /// The highest id of the instances of the type in memory, stored or not.
        /// </summary>
        internal static int MaxInstanceId(Type type)
        {
            return _instances.Keys.Where(k => k.Item1 == type).Select(k => k.Item2).DefaultIfEmpty().Max();
        }

        /// <summary>
        /// Drops the instances of the previous database.
        /// </summary>
        internal static void ClearInstances()
        {
            _instances.Clear();
        }

        /// <summary>
        /// The entry's columns as a JSON object, keyed by column name; a column kept as JSON text
        /// is put in as the object itself.
        /// </summary>
        public static JSONObject SerializeToJson<T>(T entry) where T : DataEntry
        {
            var json = new JObject();
            foreach (var column in DatabaseManager.GetColumns(entry.GetType()))
            {
                var value = DatabaseManager.ToDbValue(column.Value.GetValue(entry));
                json[column.Key] = value == null ? JValue.CreateNull() : value is string text && DatabaseManager.IsJsonColumn(column.Value) ? JToken.Parse(text) : JToken.FromObject(value);
            }
            return new JSONObject(json.ToString(Formatting.None));
        }

        /// <summary>
        /// The user the server describes in data (its GetInfo reply): localId 0 makes a new one, whose id
        /// is the account's customer id (MasterLoginProcess and DeviceRegistration read it so). The
        /// record stored earlier through SerializeToJson comes back as dalvirel_app_settings and
        /// fills the columns the reply's own fields don't.
        /// </summary>
        public static User DeserializeUserFromData(JSONObject data, int localId)
        {
            var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            var reply = JsonConvert.DeserializeObject<JObject>(data.ToString(), settings);
            int customerId = (int?)reply["customerid"] ?? 0;
            var user = GetInstance<User>(localId > 0 ? localId : customerId > 0 ? customerId : DatabaseManager.GetAvailableId<User>());
            var columns = DatabaseManager.GetColumns(typeof(User));
            var record = reply["dalvirel_app_settings"];
            if (record != null)
            {
                var fields = record.Type == JTokenType.String ? JsonConvert.DeserializeObject<JObject>((string)record, settings) : (JObject)record;
                foreach (var field in fields.Properties())
                {
                    PropertyInfo property;
                    if (field.Name != "id" && columns.TryGetValue(field.Name, out property) && property.CanWrite)
                        property.SetValue(user, DatabaseManager.FromDbValue(field.Value is JValue value ? value.Value : field.Value.ToString(), property.PropertyType));
                }
            }

            user.UserName = (string)reply["username"] ?? user.UserName;
            user.Email = (string)reply["email"] ?? user.Email;
            user.NickName = (string)reply["nickname"] ?? user.NickName;
            user.FirstName = (string)reply["firstname"] ?? user.FirstName;
            user.LastName = (string)reply["lastname"] ?? user.LastName;
            user.Gender = (string)reply["gender"] ?? user.Gender;
            user.Dexterity = (string)reply["dexterity"] ?? user.Dexterity;
            return string.IsNullOrEmpty(user.NickName) ? null : user;
        }
    }
}
