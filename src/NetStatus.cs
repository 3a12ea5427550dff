/// <summary>
/// The connection state, as IRVManager derives it from Unity's reachability.
/// </summary>
public enum NetStatus
{
    CONNECTED,
    DISCONNECTED,
}
