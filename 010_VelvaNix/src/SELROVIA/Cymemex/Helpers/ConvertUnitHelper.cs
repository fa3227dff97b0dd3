/*
 * Translates between numeric unit codes and the UnitType enum in both directions, using two
 * separate switch tables that have to be edited together.
 */
namespace SELROVIA.Cymemex.Helpers
{
    public static class ConvertUnitHelper
    {
        /// <summary>
        /// Unlisted codes such as 2 fall back to Universal, the same result as code 0, so an
        /// unknown code can't be told from zero.
        /// </summary>
        public static UnitType ToCymemex(int id)
        {
            return id switch
            {
                0=>UnitType.Universal,
                1=>UnitType.Unita,
                3=>UnitType.PressioneAssoluta,
                61=>UnitType.MilliAmpere,
                70=>UnitType.OraMinutiSecondi,
                73=>UnitType.Secondi,
                74=>UnitType.Millisecondi,
                91=>UnitType.PuntoVirgola,
                94=>UnitType.VirgolaPunto,
                123=>UnitType.Valore,
                136=>UnitType.GradiPlato,
                170=>UnitType.GG_MM_AA,
                190=>UnitType.Minuti,
                _=>UnitType.Universal
            };
        }
        /// <summary>
        /// Units without a numeric code give 0, and both Adimensioni and Unita give 1, so round
        /// trips lose detail: Libero comes back as Universal and Adimensioni as Unita.
        /// </summary>
        public static uint ToDADEx(UnitType unitType)
        {
            return unitType switch
            {
                UnitType.PuntoVirgola => 91,
                UnitType.MilliAmpere => 61,
                UnitType.Libero => 0,
                UnitType.MillimetriColonnaAcqua => 0,
                UnitType.Secondi => 73,
                UnitType.Universale => 0,
                UnitType.VirgolaPunto => 94,
                UnitType.Millisecondi => 74,
                UnitType.TemperaturaDifferenziale => 0,
                UnitType.Minuti => 190,
                UnitType.GG_MM_AA => 170,
                UnitType.Valore => 123,
                UnitType.Universal => 0,
                UnitType.OraMinutiSecondi => 70,
                UnitType.Adimensioni => 1,
                UnitType.NM3 => 0,
                UnitType.PressioneAssoluta => 3,
                UnitType.GradiPlato => 136,
                UnitType.Unita => 1,
                UnitType.TempoRelativo => 0,
                _ => 0
            };
        }
    }
}
