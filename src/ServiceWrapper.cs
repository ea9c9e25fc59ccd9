using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the client channel of a service contract at valueA + valueB (the app server's base
    /// address, net.tcp://host:port/, and the service's name under it), on a NetTcpBinding without
    /// security, which carries the session the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(valueA + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
