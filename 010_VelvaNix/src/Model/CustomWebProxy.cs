/*
 * Implements IWebProxy by forwarding members to a wrapped WebProxy for one server and port.
 * Credentials can be set only through SetCredentials.
 */
namespace VelvaNix.Model
{
    using System;
    using System.Net;
    public class CustomWebProxy : IWebProxy
    {
        private WebProxy webProxy;
        /// <summary>
        /// Starts with UseDefaultCredentials false, so the wrapped proxy has no credentials until
        /// SetCredentials is called or UseDefaultCredentials is turned on.
        /// </summary>
        public CustomWebProxy(string serverName, int port)
        {
            this.webProxy = new WebProxy(serverName, port);
            this.webProxy.UseDefaultCredentials = false;
        }

        public ICredentials Credentials
        {
            get
            {
                return webProxy.Credentials;
            }
            set
            {
                // you shouldnt allow this to be set, but IWebProxy requires this method so we'll just do nothing
            }
        }

        /// <summary>
        /// This is the only way to change the credentials, because the interface setter discards
        /// its value.
        /// </summary>
        public void SetCredentials(ICredentials credentials)
        {
            webProxy.Credentials = credentials;
        }

        public Boolean BypassProxyOnLocal
        {
            get
            {
                return webProxy.BypassProxyOnLocal;
            }
            set
            {
                webProxy.BypassProxyOnLocal = value;
            }
        }

        public Uri GetProxy(Uri destination)
        {
            return webProxy.GetProxy(destination);
        }

        public Boolean IsBypassed(Uri host)
        {
            return webProxy.IsBypassed(host);
        }

        public Boolean UseDefaultCredentials
        {
            get
            {
                return webProxy.UseDefaultCredentials;
            }
            set
            {
                webProxy.UseDefaultCredentials = value;
            }
        }

        public Uri Address
        {
            get
            {
                return webProxy.Address;
            }
            set
            {
                webProxy.Address = value;
            }
        }
    }
}
