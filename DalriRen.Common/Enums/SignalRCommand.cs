namespace DalriRen.Common.Enums
{
    /// <summary>
    /// Each name is the hub method it invokes.
    /// </summary>
    public enum SignalRCommand
    {
        ConnectVpn,
        AddSplitTunnelingApplications,
        RemoveSplitTunnelingApplications
    }
}
