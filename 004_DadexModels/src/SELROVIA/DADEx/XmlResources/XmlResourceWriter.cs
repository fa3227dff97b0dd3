/*
 * Serializes a T value into the embedded resource stream with the given name, during construction,
 * using the same lookup as XmlResourceLoader. No object state is kept afterward.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace SELROVIA.DADEx.XmlResources
{
    public class XmlResourceWriter<T>

    {
        public XmlResourceWriter(string ResourceName, T xmlFields)
        {
            try
            {
                var assembly = typeof(XmlResourceBaseModel).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream(ResourceName);
                // Nothing is written when the assembly has no resource of that name.
                if (stream != null)
                {
                    using (StreamWriter Reader = new StreamWriter(stream))
                    {
                        var serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(Reader, xmlFields);
                    }
                }
            }
            catch (Exception e) { }
        }

    }
}
