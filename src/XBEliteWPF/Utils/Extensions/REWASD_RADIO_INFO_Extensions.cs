/*
 * Each check tests one bit of Flags: bit 0 for LIAC, bit 1 for sniff mode.
 */
using System;
using BelsaZo;

namespace XBEliteWPF.Utils.Extensions;

public static class REWASD_RADIO_INFO_Extensions
{
    public static bool IsFlagLiacPresent(this REWASD_RADIO_INFO instance)
        => Convert.ToBoolean(instance.Flags & 0x00000001);

    public static bool IsFlagSniffModePresent(this REWASD_RADIO_INFO instance)
        => Convert.ToBoolean(instance.Flags & 0x00000002);
}
