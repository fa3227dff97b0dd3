/*
 * Holds a key and value pair plus two flags; only the key stays writable after construction.
 */
namespace VelvaNix.Docx2PDF
{
	public class Placeholder
	{
		public Placeholder(string _key, string _value, bool _isTrgiData = false, bool _trgiData = false)
		{
			Key = _key;
			// A null value is stored as "---".
			Value = _value ?? "---";
			IsTrgiData = _isTrgiData;
			TrgiData = _trgiData;
		}

		public string Key { get; set; }
		public string Value { get; }
		public bool IsTrgiData { get; }
		public bool TrgiData { get; }
	}
}
