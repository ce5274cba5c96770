/*
 * Opens a typed net.tcp client channel to host:port/service-name with transport security, after
 * making each operation hand its known types to its serializer.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string hostAndPort, string serviceName)
        {
            var address = new EndpointAddress("net.tcp://" + hostAndPort + "/" + serviceName);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address);
            KnownTypesSerializer.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
