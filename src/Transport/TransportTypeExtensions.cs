/*
 * Reports whether a transport type uses the network: true only for TCP client, TCP server and UDP.
 */
namespace BriteRio.Transport;

public static class TransportTypeExtensions
{
    public static bool IsNetworkTransport(this TransportType type)
    {
        return type switch
        {
            TransportType.TcpClient => true,
            TransportType.TcpServer => true,
            TransportType.Udp => true,
            _ => false
        };
    }
}
