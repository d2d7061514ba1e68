namespace Data
{
    /// <summary>
    /// Each row holds two user references, in masterUserId and userId.
    /// </summary>
    [DataTable("Friend")]
    public class Friend : DataEntry
    {
        private Friend(int id) : base(id)
        {
        }

        [DataColumn("masterUserId")]
        public User MasterUser { get; set; }

        [DataColumn("userId")]
        public User User { get; set; }
    }
}
