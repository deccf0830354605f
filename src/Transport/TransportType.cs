namespace BriteRio.Transport;

/// <summary>Discriminator for the transport attached to a controller.</summary>
public enum TransportType
{
    /// <summary>Local serial port.</summary>
    Serial,

    /// <summary>TCP client connection.</summary>
    TcpClient,

    /// <summary>TCP server listener.</summary>
    TcpServer,

    /// <summary>UDP datagram socket.</summary>
    Udp,

    /// <summary>MQTT broker subscribe/publish.</summary>
    Mqtt,

    /// <summary>Bluetooth serial.</summary>
    Bluetooth,
}
