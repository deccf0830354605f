using BriteRio.Transport;

namespace BriteRio.Model;

/// <summary>
/// GALTAVEL connection state information. Notifies change events for UI binding.
/// </summary>
public class ConnectionState
{
    private string _portOrAddress = string.Empty;
    private bool _isConnected;
    private TransportType _transportType;
    private string? _lastError;
    private DateTime? _connectedAt;

    /// <summary>
    /// Whether connected to the remote.
    /// </summary>
    public bool IsConnected
    {
        get => _isConnected;
        // Every setter raises Changed only on a real change, so repeating the current value is
        // silent.
        private set { if (_isConnected != value) { _isConnected = value; OnChanged(); } }
    }

    /// <summary>
    /// Currently connected transport layer type.
    /// </summary>
    public TransportType TransportType
    {
        get => _transportType;
        private set { if (_transportType != value) { _transportType = value; OnChanged(); } }
    }

    /// <summary>
    /// Currently connected port or multicast address.
    /// </summary>
    public string PortOrAddress
    {
        get => _portOrAddress;
        private set { if (_portOrAddress != value) { _portOrAddress = value; OnChanged(); } }
    }

    /// <summary>
    /// Most recent error message.
    /// </summary>
    public string? LastError
    {
        get => _lastError;
        private set { if (_lastError != value) { _lastError = value; OnChanged(); } }
    }

    /// <summary>
    /// Connection time (UTC), null when not connected.
    /// </summary>
    public DateTime? ConnectedAt
    {
        get => _connectedAt;
        private set { if (_connectedAt != value) { _connectedAt = value; OnChanged(); } }
    }

    /// <summary>
    /// Triggered on state change. Fires each time any property value changes.
    /// </summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Update state for the connection success.
    /// </summary>
    public void SetConnected(TransportType transport, string portOrAddress)
    {
        // IsConnected is set last, so a handler reacting to it already sees transport, address and
        // time updated. Each step raises its own event, so one call can fire up to five times.
        TransportType = transport;
        PortOrAddress = portOrAddress;
        LastError = null;
        // Sets a new time even when already connected, which always counts as a change.
        ConnectedAt = DateTime.UtcNow;
        IsConnected = true;
    }

    /// <summary>
    /// Update state for the disconnection.
    /// </summary>
    public void SetDisconnected()
    {
        // LastError is kept here, so the message from a failure survives a later disconnect.
        IsConnected = false;
        ConnectedAt = null;
    }

    /// <summary>
    /// Update state when an error occurs (also marks the connection as closed).
    /// </summary>
    public void SetError(string error)
    {
        // The error is set before the connection is marked closed, so handlers watching
        // IsConnected can read it.
        LastError = error;
        IsConnected = false;
        ConnectedAt = null;
    }

    /// <summary>
    /// Handlers run synchronously on the caller's thread in the middle of the setter sequence.
    /// </summary>
    private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
}
