using SELROVIA.DADEx.XmlResources;

namespace DadexModels.Model
{
    /// <summary>
    /// A program list held in memory (stored with a measurement or read from the device), used
    /// where the XML resources would be.
    /// </summary>
    public class ControlsModel<T> : IResourceLoader<T>
    {
        public ControlsModel(T fields)
        {
            XMLFields = fields;
        }

        public T XMLFields { get; set; }
    }
}
