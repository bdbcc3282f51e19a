namespace DalriRen.Utils
{
    /// <summary>
    /// Contains protocols available in DalriRen
    /// </summary>
    enum Protocol
    {
        /// <summary>
        /// PPTP Protocol
        /// </summary>
        Pptp = 1,

        /// <summary>
        /// L2TP Protocol
        /// </summary>
        L2Tp = 2,

        /// <summary>
        /// IKEv2 Protocol
        /// </summary>
        Ikev2 = 3,

        /// <summary>
        /// OpenVPN TCP protocol.
        /// </summary>
        OpenVpntcp = 4,

        /// <summary>
        /// OpenVPN UDP protocol
        /// </summary>
        OpenVpnudp = 5,

        /// <summary>
        /// OpenConnect Protocol
        /// </summary>
        OpenConnect = 6
    }
}
