/*
 * Links one record property, named by a string, to a column chosen from a shared key list, and
 * raises change notifications when the list or the choice changes. The constructor preselects a
 * column. It tries a case-insensitive exact match on the display name first, then the first key
 * containing it, then the first key in the list. addPropertieToObject copies the chosen column's
 * value for one row index onto the target object through reflection.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.CSVServices
{
    public class PropertiesToCSVMapper : ObservableObject
    {
        private List<string> _csvNameList;
        private string _selectedCSVIndex;

        public PropertiesToCSVMapper(string propertieName, string showName, List<string> csvNameList)
        {
            PropertieName = propertieName;
            ShowName = showName;
            CSVNameList = csvNameList;

            // Example: for ShowName "City" and keys [placeholder, "city", "City code"], this picks
            // "city". If no key matched exactly, the next step's Contains is case-sensitive and
            // would pick "City code".
            SelectedCSVKey = CSVNameList.Where(x => string.Compare(x, ShowName, true) == 0).FirstOrDefault();
            if(SelectedCSVKey == null)
                SelectedCSVKey = CSVNameList.Where(x => x.Contains(ShowName)).FirstOrDefault();
            if (SelectedCSVKey == null)
                SelectedCSVKey = CSVNameList.FirstOrDefault();
        }

        public void addPropertieToObject(object obj, Dictionary<string, List<string>> dict, int index)
        {
            // A selected key that is not in the dictionary, such as a placeholder added only to
            // the key list, leaves the property untouched.
            if (!dict.ContainsKey(SelectedCSVKey))
                return;

            List<string> rows = dict[SelectedCSVKey];
            
            // If the column has no value at this index, the property keeps whatever the record
            // already holds.
            if (rows != null && rows.Count > index)
            {
                string value = rows[index];
                // An unknown property name makes GetProperty return null, so nothing is set. The
                // value is always passed as a string, so the property must accept one.
                obj.GetType().GetProperty(PropertieName)?.SetValue(obj, value);
            }
        }

        private string PropertieName { get; set; }
        public string ShowName { get; set; }
                                    
        public List<string> CSVNameList
        {
            get { return _csvNameList; }
            set 
            {
                this.Set<List<string>>(ref _csvNameList, value, "CSVNameList"); 
            }
        }

        public string SelectedCSVKey
        {
            get { return _selectedCSVIndex; }
            set { this.Set<string>(ref _selectedCSVIndex, value, "SelectedCSVKey"); }
        }
    }
}
