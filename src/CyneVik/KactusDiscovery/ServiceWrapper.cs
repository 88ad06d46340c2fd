using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>Makes the net.tcp session channel to a service of the application server.</summary>
    public class ServiceWrapper<T>
    {
        /// <param name="server">The application server: host, or host:port.</param>
        /// <param name="service">The service's name on that server.</param>
        public ServiceWrapper(string server, string service)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
