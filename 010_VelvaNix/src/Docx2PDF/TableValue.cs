/*
 * Holds four strings for one measurement (ID, name, formatted value and unit), each stored exactly
 * as passed, null included, and writable afterwards.
 */
namespace VelvaNix.Docx2PDF
{
	public class TableValue
	{
		public string MeasurementID { get; set; }
		public string MeasurementName { get; set; }
		public string MeasurementFormatedValue { get; set; }
		public string MeasurementUnit { get; set; }

		public TableValue(string measurementID, string measurementBeschreibung, string measurementFormatedValue, string measurementUnit)
		{
			MeasurementID = measurementID;
			// The measurementBeschreibung argument fills MeasurementName.
			MeasurementName = measurementBeschreibung;
			MeasurementFormatedValue = measurementFormatedValue;
			MeasurementUnit = measurementUnit;
		}
	}
}
