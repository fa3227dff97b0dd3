namespace SELROVIA.DADEx
{
    /// <summary>
    /// DADEx value IDs the annular gap report (PdfRingspaltWriter) shows. The numbers are those the
    /// program's own value lists give these quantities (Docx2PDF/PDFCOMBUSTION: 20 O2, 56 air
    /// temperature, 70 air pressure, 310 air humidity).
    /// </summary>
    public enum ValueList
    {
        ConcentrationO2 = 20,
        TemperatureF = 56,
        AirpressureF = 70,
        HumidityF = 310
    }
}
