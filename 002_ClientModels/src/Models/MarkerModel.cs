/*
 * Marker row stored by SQLite, indexed on its measurement time stamp, with text forms built from
 * its string fields.
 */
using SQLite;

namespace ClientModels.Models
{
    public class MarkerModel : DatabaseClasses.IDBObject
    {
        public MarkerModel() { }


        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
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
        /// Example: Counter "3", TimeMarkerSet "10:15", Value "5", Unit "bar" and an empty Comment
        /// give "3 10:15 5 bar" followed by a newline.
        /// </summary>
        [Ignore]
        public string MarkerText => Counter + " " + TimeMarkerSet + " " + Value + " " + Unit + "\n" + Comment;

        /// <summary>
        /// The comment line is added only when Comment is non-empty; without one this gives, for
        /// example, "3 10:15\nP 5 bar".
        /// </summary>
        [Ignore]
        public string MarkerTextWithHeader => Counter + " " + TimeMarkerSet + AddComment() + "\n" + MarkerTextShort;

        [Ignore]
        public string MarkerTextShort => Name + " " + Value + " " + Unit;


        private string AddComment()
        {
            if (!string.IsNullOrEmpty(Comment))
            {
                return ("\n" + Comment);
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Semicolon-separated ValueID, Name, Value and Unit; null fields become empty text.
        /// </summary>
        public override string ToString()
        {
            return ValueID + ";" + Name + ";" + Value + ";" + Unit;
        }

        [Ignore]
        public bool IsSavedInDB => ID != 0;
    }
}
