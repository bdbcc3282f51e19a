/*
 * Lists connection protocols; with no explicit values, PPTP is 0 and UDP is 4.
 */
namespace DalriRen.Utils
{
    public enum Protocols
    {
        PPTP,
        L2TP,
        IKEV2,
        TCP,
        UDP,
    }
}
