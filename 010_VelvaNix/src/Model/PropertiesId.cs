namespace VelvaNix.Model
{
    /// <summary>
    /// Unit IDs (UnitDataUnit.ValueID, MeasurementID32.UnitID; see 004's XmlResources/UnitData-int.xml)
    /// of the units Conversions registers with UnitConverter. IDs the unit data has are taken from
    /// it; the others are free numbers in the same ranges.
    /// </summary>
    public enum PropertiesId
    {
        TimeMin = 5,
        TimeS = 6,
        TimeH = 7,
        TimeD = 8,

        TemperatureDegree = 61,
        TemperatureF = 62,
        TemperatureK = 63,

        PressureHPa = 2,
        PressureMmHg = 72,
        PressureMilliBar = 73,
        PressureCmH2O = 75,
        PressureMmH2O = 77,
        PressureInH2O = 78,
        PressurePa = 79,
        PressureKPa = 80,
        PressureInHg = 81,
        PressureTorr = 82,
        PressurePsi = 83,
        PressureBar = 84,
        PressureMPa = 85,
    }
}
