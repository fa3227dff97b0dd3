/*
 * Rewrites the O2 reference percentage in the measurement's name.
 */
using ClientModels.Interfaces;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;

namespace DadexModels.Model.UnitConvertionModels
{
    public class O2XValueModel : MeasurementValueModel
    {
        public O2XValueModel(
            IClientRepository repo,
            MeasurementID32 measurementID,
            XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader
            )
            : base(repo, measurementID, unitLoader, measureLoader)
        {
        }
 
        public override void UpdateO2x(int o2ref)
        {
            // Name must contain '/', else IndexOf gives -1 and Substring throws; e.g. "CO/13%O2"
            // with o2ref 10 becomes "CO/10%O2".
            string o2x = Name.Substring(Name.IndexOf('/'));
            
            if (o2x.Contains("%O2"))
            {
                Name = Name.Replace(o2x, string.Format("/{0}%O2", o2ref));
            }
        }
    }
}
