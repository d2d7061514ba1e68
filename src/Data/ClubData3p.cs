namespace Data
{
    /// <summary>
    /// Maps to the ClubData3p table. Each property's DataColumn gives its column name.
    /// </summary>
    [DataTable("ClubData3p")]
    public class ClubData3p : DataEntry
    {
        Shot _shot;
        #region Constructors
        /// <summary>
        /// Private, so instances cannot be made with new from outside this class.
        /// </summary>
        private ClubData3p(int id) : base(id)
        {

        }

        #endregion Constructors
        #region EntryProperties
        public override int Id
        {
            get
            {
                return base.Id;
            }
        }
        /// <summary>
        /// The column is named shotId, but the property holds a Shot object.
        /// </summary>
        [DataColumn("shotId")]
        public Shot Shot
        {
            get
            {
                return _shot;
            }
            set
            {
                _shot = value;
            }
        }

        [DataColumn("partnerId")]
        public int PartnerId { get; set; }

        [DataColumn("clubheadSpeed")]
        public float ClubHeadSpeed { get; set; }

        [DataColumn("angleToFace")]
        public float AngleToFace { get; set; }

        [DataColumn("angleOfAttack")]
        public float AngleOfAttack { get; set; }

        [DataColumn("swingPath")]
        public float SwingPath { get; set; }

        [DataColumn("dynamicLoft")]
        public float DynamicLoft { get; set; }

        #endregion EntryProperties

    }
}
