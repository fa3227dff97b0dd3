namespace SELROVIA.DADEx.XmlResources
{
    /// <summary>
    /// Prepare class to load resource from cymemex-instrument, with more understanding resources
    /// </summary>
    /// <typeparam name="T">genereted by xsd.exe from device xml-schema files</typeparam>
    public interface IResourceLoader<T>
    {
        /// <summary>
        /// Generated C# fields
        /// </summary>
        T XMLFields { get; set; }
    }
}
