/*
 * Enum value converter for EUnitConvertDraft, with no members of its own.
 */
using Tools.Converter;

namespace ClientModels.Models
{
    public class DraftConverter : EnumValueConverter<EUnitConvertDraft>
    {
        public DraftConverter()
        {
        }
    }
}
