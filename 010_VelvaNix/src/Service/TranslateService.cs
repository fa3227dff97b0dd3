/*
 * Supplies the unassigned and unknown device labels from the application's resource strings.
 */
using VelvaNix.Properties;
using Tools.Interfaces;

namespace VelvaNix.Service
{
    public class TranslateService : ITranslate
    {
        public string NotAssigned => Resources.NotAssigned;
        public string UnknownDevice => Resources.UnknownDevice;
    }
}
