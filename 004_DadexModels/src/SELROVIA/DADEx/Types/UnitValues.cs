namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// Unit IDs (MeasurementID32.UnitID) whose values are converted to the unit the settings choose.
    /// </summary>
    public enum UnitValues
    {
        Temperatur_da = 1,
        Druck_da_pa = 2,
        Druck_da_mbar = 3,
        Masse_Energie = 4,
        Abbranddauer = 5,
        Sekunde = 6
    }
}
