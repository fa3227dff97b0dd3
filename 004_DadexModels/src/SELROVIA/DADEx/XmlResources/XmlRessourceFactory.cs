/*
 * A process-wide singleton that hands out one XmlResourceModel per device name, so each device's
 * loaders are reused across calls. A device's extension is fixed by its first request; later
 * requests with a different extension get the stored model unchanged. A null device name gets a
 * new, unstored model on every call.
 */
using System.Collections.Generic;

namespace SELROVIA.DADEx.XmlResources
{
    public sealed class XmlRessourceFactory
    {
        private static readonly object syncRoot = new object();
        private static volatile XmlRessourceFactory _instance;

        private Dictionary<string, XmlResourceModel> ResourceDict { get; set; } = new Dictionary<string, XmlResourceModel>();

        private XmlRessourceFactory()
        {
        }

        public static XmlRessourceFactory Instance
        {
            get
            {
                // Each access takes the lock, so concurrent first calls still create only one
                // instance.
                lock (syncRoot)
                {
                    return _instance ?? (_instance = new XmlRessourceFactory());
                }

            }
        }

        private XmlResourceModel MakeResourceForDevice(string deviceName, string extension)
        {
            if (deviceName != null)
            {
                // Add throws if the name is already present, which is why callers go through
                // GetResourceModelForDevice's check first.
                ResourceDict.Add(deviceName, new XmlResourceModel(extension));
                return ResourceDict[deviceName];
            }
            return new XmlResourceModel(extension);
        }

        public XmlResourceModel GetResourceModelForDevice(string deviceName, string extension)
        {
            if (deviceName != null && ResourceDict.ContainsKey(deviceName))
            {
                return ResourceDict[deviceName];
            }
            else
            {
                return MakeResourceForDevice(deviceName, extension);
            }
        }

    }
}
