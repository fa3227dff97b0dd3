/*
 * Base type holding the resource-name prefix; resources are looked up in its assembly.
 */
namespace SELROVIA.DADEx.XmlResources
{
    public abstract class XmlResourceBaseModel
    {
        protected const string _path = "DadexModels.XmlResources.";
        protected XmlResourceBaseModel()
        {
        }
    }
}
