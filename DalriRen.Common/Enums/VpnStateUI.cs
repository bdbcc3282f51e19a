namespace DalriRen.Common.Enums
{
    public enum VpnStateUI
    {
        Disconnected,
        Connecting,
        Connected
    }
}
