using BriteRio.Protocol;

namespace BriteRio.Transport;

/// <summary>
/// Classifies transports by whether they reach the device over the network.
/// </summary>
public static class TransportTypeExtensions
{
    /// <summary>
    /// Only the TCP client, TCP server and UDP transports count as network; every other value
    /// returns false.
    /// </summary>
    public static bool IsNetworkTransport(this global::BriteRio.Transport.TransportType type)
    {
        return type switch
        {
            global::BriteRio.Transport.TransportType.TcpClient => true,
            global::BriteRio.Transport.TransportType.TcpServer => true,
            global::BriteRio.Transport.TransportType.Udp => true,
            _ => false
        };
    }
}
