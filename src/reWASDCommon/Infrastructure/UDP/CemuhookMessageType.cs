namespace reWASDCommon.Infrastructure.UDP
{
    /// <summary>
    /// Specifies the types of messages in the Cemuhook protocol.
    /// </summary>
    public enum CemuhookMessageType
    {
        /// <summary>
        /// Each request shares its number with the matching response, so the number alone cannot
        /// tell the direction.
        /// </summary>
        DSUC_VersionReq = 0x100000,
        DSUS_VersionRsp = 0x100000,
        DSUC_ListPorts = 0x100001,
        DSUS_PortInfo = 0x100001,
        DSUC_PadDataReq = 0x100002,
        DSUS_PadDataRsp = 0x100002,
    }
}
