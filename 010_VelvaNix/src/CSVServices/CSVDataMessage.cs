/*
 * Holds CSV data as a dictionary from key to that key's column of row values, with the keys kept
 * in a separate ordered list.
 */
using System.Collections.Generic;

namespace VelvaNix.CSVServices
{
    public class CSVDataMessage
    {
        public Dictionary<string, List<string>> CSVDict { get; set; }
        public List<string> SortedKeys { get; set; }

        public CSVDataMessage()
        {
        }
    }
}
