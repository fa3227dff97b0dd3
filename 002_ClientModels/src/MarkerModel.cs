/*
 * Plain sqlite-net row for a marker, with text properties that format its fields for display and a
 * semicolon-joined ToString.
 */
using DatabaseClasses;
using SQLite;

namespace ClientModels
{
    public class MarkerModel : IDBObject
    {
        #region Properties
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// Indexed so that lookups filtering on TimeStampMeas can use an index.
        /// </summary>
        [SQLite.Indexed]
        public string TimeStampMeas { get; set; }
        public string TimeMarkerSet { get; set; }
        public string Counter { get; set; }

        public string ValueID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }

        public double X { get; set; }

        public string Comment { get; set; }


        /// <summary>
        /// Always ends with a newline and Comment, even when Comment is empty. Counter "3",
        /// TimeMarkerSet "10:15", Value "4.2" and Unit "%" give "3 10:15 4.2 %\n" followed by the
        /// comment.
        /// </summary>
        [Ignore]
        public string MarkerText => Counter + " " + TimeMarkerSet + " " + Value + " " + Unit + "\n" + Comment;

        /// <summary>
        /// Through AddComment, the comment line appears between the header and MarkerTextShort only
        /// when a comment exists.
        /// </summary>
        [Ignore]
        public string MarkerTextWithHeader => Counter + " " + TimeMarkerSet + AddComment() + "\n" + MarkerTextShort;

        [Ignore]
        public string MarkerTextShort => Name + " " + Value + " " + Unit;

        [Ignore]
        public bool IsSavedInDB => ID != 0;
        #endregion

        #region Constructor
        public MarkerModel()
        {
        }
        #endregion

        #region Methods
        private string AddComment()
        {
            if (!string.IsNullOrEmpty(Comment))
            {
                return "\n" + Comment;
            }
            return string.Empty;
        }
        public override string ToString()
        {
            // Fields are joined as ValueID;Name;Value;Unit, and null parts become empty fields.
            return ValueID + ";" + Name + ";" + Value + ";" + Unit;
        }
        #endregion
    }
}
