using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Data
{
    [DataTable("User")]
    public class User : DataEntry
    {
        /// <summary>
        /// The values start at 1, so a stored Status of 0 matches neither member.
        /// </summary>
        public enum UserStatus
        {
            Guest = 1,
            DeviceOwner = 2
        }

        private User(int id) : base(id)
        {
            // Starts as an empty UserSettings, so a new user has default preferences before any
            // are stored.
            Settings = new UserSettings();
        }

        [DataColumn("userName")]
        public string UserName { get; set; }

        [DataColumn("nickName")]
        public string NickName { get; set; }

        [DataColumn("email")]
        public string Email { get; set; }

        [DataColumn("firstName")]
        public string FirstName { get; set; }

        [DataColumn("lastName")]
        public string LastName { get; set; }

        [DataColumn("gender")]
        public string Gender { get; set; }

        [DataColumn("dexterity")]
        public string Dexterity { get; set; }

        [DataColumn("dalviRelId")]
        public string DalviRelId { get; set; }

        [DataColumn("customerId")]
        public int CustomerId { get; set; }

        [DataColumn("sessionToken")]
        public string SessionToken { get; set; }

        /// <summary>
        /// Kept as an int. SetUserStatus writes the UserStatus value into it.
        /// </summary>
        [DataColumn("status")]
        public int Status { get; set; }

        /// <summary>
        /// What the server is asked to do with the record ("add" or "update").
        /// </summary>
        [DataColumn("action")]
        public string Action { get; set; }

        [DataColumn("settings")]
        public UserSettings Settings { get; set; }

        public void SetUserStatus(UserStatus status)
        {
            Status = (int)status;
        }

        /// <summary>
        /// The user's preferences, stored as JSON. Profile colours are indexes into the
        /// ColorSettings palette, kept by the players' DalviRel ids.
        /// </summary>
        public class UserSettings
        {
            const string ColorSettingsPath = "Configs/ScriptableObjects/ColorSettings";

            public bool IsLefty;
            public LocalizationManager.Localization Localization;
            public InGameSettings IngameSettings = new InGameSettings();
            public BagMappingSettings BMSettings = new BagMappingSettings();
            public WedgeMatrixSettings WMSettings = new WedgeMatrixSettings();
            public SkillsAssessmentSettings SASettings = new SkillsAssessmentSettings();
            public Dictionary<string, int> UserColors = new Dictionary<string, int>();

            static List<Color> Palette
            {
                // Resources.Load runs on every access. Hold the result in a local when it is
                // needed more than once.
                get { return Resources.Load<ColorSettings>(ColorSettingsPath).ProfileColors; }
            }

            /// <summary>
            /// A player without a colour gets the first one no other player has.
            /// </summary>
            public Color GetUserColor(string dalviRelId)
            {
                int index;
                // dalviRelId must not be null, because Dictionary lookups reject a null key.
                if (!UserColors.TryGetValue(dalviRelId, out index))
                {
                    // Takes the lowest free index. With 4 colours and 0, 1 and 3 taken, the player
                    // gets 2. When all are taken, FirstOrDefault gives 0, so the player shares the
                    // first colour.
                    index = Enumerable.Range(0, Palette.Count).FirstOrDefault(i => !UserColors.ContainsValue(i));
                    UserColors[dalviRelId] = index;
                }
                return Palette[index];
            }

            public void SetUserColor(string dalviRelId, Color color)
            {
                // A colour that is not in the palette is stored as -1.
                UserColors[dalviRelId] = Palette.IndexOf(color);
            }

            public bool IsColorUsed(Color color)
            {
                // Colours are matched by their palette index. A colour outside the palette looks
                // for -1.
                return UserColors.ContainsValue(Palette.IndexOf(color));
            }

            public void ClearUserColor(string dalviRelId)
            {
                UserColors.Remove(dalviRelId);
            }

            /// <summary>
            /// Frees the colours of players not in the list.
            /// </summary>
            public void CheckFreeColors(List<string> usedIds)
            {
                // The keys are copied with ToList before any removal, because a Dictionary cannot
                // change while its keys are being enumerated. An empty list frees every colour.
                foreach (var id in UserColors.Keys.Except(usedIds).ToList())
                    UserColors.Remove(id);
            }
        }

        public class InGameSettings
        {
            public int SelectedBag;
        }

        public class BagMappingSettings
        {
            public BagMappingSetupPreset LastGameSettings;
        }

        public class WedgeMatrixSettings
        {
            public WedgeMatrixSetupPreset LastGameSettings;
        }

        public class SkillsAssessmentSettings
        {
            /// <summary>
            /// Null until a game saves one. SkillsAssessmentGameType falls back to the default
            /// preset in that case.
            /// </summary>
            public SkillsAssessmentSetupPreset LastGameSettings;
        }
    }
}
