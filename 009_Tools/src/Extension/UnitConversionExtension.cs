namespace Tools.Extension
{
    /// <summary>
    /// Conversions of the device's units (hPa, °C, mg/kWh) into the units the settings offer.
    /// </summary>
    public static class UnitConversionExtension
    {
        public static double FromHPaToPa(this double hPa) => hPa * 100;

        public static double FromHPaTokPa(this double hPa) => hPa / 10;

        public static double FromHPaToMPa(this double hPa) => hPa / 10000;

        public static double FromHPaToMmH2O(this double hPa) => hPa * 10.197;

        public static double FromHPaToCmH2O(this double hPa) => hPa * 1.0197;

        public static double FromHPaToInH2O(this double hPa) => hPa * 0.4015;

        public static double FromHPaToMmHg(this double hPa) => hPa * 0.7501;

        public static double FromHPaToInHg(this double hPa) => hPa * 0.02953;

        public static double FromHPaToPsi(this double hPa) => hPa * 0.0145;

        public static double ToFahrenheit(this double celsius) => celsius * 1.8 + 32;

        /// <summary>
        /// The emission given per kWh of fuel energy in the unit per MJ the settings offer beside it
        /// (1 kWh = 3.6 MJ).
        /// </summary>
        public static double ToMgPerkWh(this double mgPerkWh) => mgPerkWh / 3.6;
    }
}
