namespace DalriRen.Common.Enums
{
    /// <summary>
    /// The protocols offered on screen, named by the codes that servers carry.
    /// </summary>
    public enum ProtocolUI
    {
        Auto,
        UDP,
        TCP,
        WG,
        IKEV2
    }
}
