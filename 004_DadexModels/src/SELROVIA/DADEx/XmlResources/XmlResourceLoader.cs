/*
 * Reads an embedded XML resource from the assembly containing XmlResourceBaseModel and
 * deserializes it into T once, during construction. The result stays in XMLFields for every later
 * read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace SELROVIA.DADEx.XmlResources
{
    public class XmlResourceLoader<T>:IResourceLoader<T>
    {
        public XmlResourceLoader(string ResourceName)
        {
            try
            {
                var assembly = typeof(XmlResourceBaseModel).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream(ResourceName);
                // A missing resource gives a null stream, so XMLFields keeps its default value.
                if (stream != null)
                {
                    using (StreamReader Reader = new StreamReader(stream))
                    {
                        var deserializer = new XmlSerializer(typeof(T));
                        XMLFields = (T)deserializer.Deserialize(Reader);
                    }
                }
            }
            catch (Exception e) { }
        }

        public T XMLFields { get; set; }
    }
}
