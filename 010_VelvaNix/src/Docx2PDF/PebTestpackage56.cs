namespace VelvaNix.Docx2PDF
{
    /// <summary>
    /// Value IDs of the load test (PDFBELAST): its placeholders $56..., $68... and $70... are filled
    /// from these.
    /// </summary>
    public static class PebTestpackage56
    {
        public enum dictionaryIDs
        {
            GasTemperature = 56,
            AbsolutePressure = 68,
            GaugePressure = 70
        }
    }
}
