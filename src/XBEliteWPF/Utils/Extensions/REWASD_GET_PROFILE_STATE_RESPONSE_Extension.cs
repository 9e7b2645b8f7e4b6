/*
 * Decodes the packed 64-bit GuiContext of a profile state response: the upper 32 bits hold a
 * wrapper id, bits 8–15 a slot index, bits 16–23 an extended flags byte, and bits 0 and 1
 * standalone flags. The last three checks read bits of the extended byte.
 */
using System;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class REWASD_GET_PROFILE_STATE_RESPONSE_Extension
{
    
    /// <summary>
    /// Masking then shifting by 32 gives the upper half, so 0x0000000500000000 yields 5.
    /// </summary>
    public static uint GetSlotsWrapperId(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => (uint) ((instance.GuiContext & 0xffffffff00000000L) >> 32) & 0xFFFFFFFF;
    
    public static Slot GetSlot(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
    {
        // Keeps bits 8–15, so a GuiContext of 0x0200 gives 2.
        var ret = (int)((instance.GuiContext & 0x00000000ff00L) >> 8) & 0xFF;
        // An index at or beyond the count of Slot names falls back to Slot1.
        return ret >= Enum.GetNames(typeof(Slot)).Length
            ? Slot.Slot1
            : (Slot)ret;
    }

    public static byte GetExtendedFlags(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => (byte) (((instance.GuiContext & 0x0000000000ff0000L) >> 16) & 0xFF);
    
    public static bool IsSlotManagerProfile(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => Convert.ToBoolean(instance.GuiContext & 0x0000000000000001L);

    public static bool IsExclusiveCaptureProfile(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => Convert.ToBoolean(instance.GuiContext & 0x0000000000000002L);
    
    public static bool IsHiddenAppliedConfig(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => Convert.ToBoolean(instance.GetExtendedFlags() & 0x00000004);
    
    public static bool IsUdpPresent(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => Convert.ToBoolean(instance.GetExtendedFlags() & 0x00000001);
    
    public static bool IsSpecialProfilePresent(this REWASD_GET_PROFILE_STATE_RESPONSE instance)
        => Convert.ToBoolean(instance.GetExtendedFlags() & 0x00000002);

}
