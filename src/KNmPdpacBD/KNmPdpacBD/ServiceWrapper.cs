/*
 * Builds one WCF proxy for contract T. It opens a ChannelFactory over NetTcpBinding with security
 * disabled, then takes one channel from it, which Channel exposes read-only.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    //Abre el canal WCF hacia net.tcp://{servidor}/{servicio}: servidor es host:puerto.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            factory.Open();
            Channel = factory.CreateChannel();
        }
    }
}
