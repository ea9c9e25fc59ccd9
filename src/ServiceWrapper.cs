using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the client channel of a service contract at baseAddress + serviceName (the app server's
    /// net.tcp://host:port/ and the service's name under it), on a NetTcpBinding without security,
    /// which carries the session the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string baseAddress, string serviceName)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(baseAddress + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
