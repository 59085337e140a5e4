using System;

namespace Torritix.Services.PHome.Console.Common
{
    public static class HostedService
    {
        /// <summary>
        /// Fixed loopback address on port 9399.
        /// </summary>
        private static string baseAddress = "http://127.0.0.1:9399/PhomePluginWCFService/Service";
        private static string serviceEndpoint = "PhomePluginWCFService";
        private static Uri serviceUri = null;
        public static Uri ServiceUri
        {
            get
            {
                // Created on first read and then reused. baseAddress never changes, so the cached
                // Uri stays valid.
                if (serviceUri == null)
                {
                    serviceUri = new Uri(baseAddress);
                }
                return serviceUri;
            }
        }
        
        /// <summary>
        /// This Property gets the Endpoint Address of the service. baseaddress + service endpoint.
        /// This is useful when the end users want to Add their own endpoints instead of using the Default 
        /// which is configured in App.config
        /// </summary>
        public static string EndpointAddress
        {
            // Gives ".../PhomePluginWCFService/Service/PhomePluginWCFService".
            get { return string.Format("{0}/{1}", baseAddress, serviceEndpoint); }
        }

        public static string ServiceEndpoint
        {
            get { return serviceEndpoint; }
        }
    }
}
