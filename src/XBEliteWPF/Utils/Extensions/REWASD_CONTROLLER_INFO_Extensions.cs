/*
 * Reads capability and connection flags from a REWASD_CONTROLLER_INFO. Apart from IsPeripheral,
 * each method ANDs the Properties field with one single-bit mask. Convert.ToBoolean then turns the
 * result into a bool that is true for any nonzero value. Each test is independent, so several
 * flags can be set at once and the methods can be called in any order.
 */
using BelsaZo;
using reWASDCommon.Utils;
using System;

namespace XBEliteWPF.Utils.Extensions;

public static class REWASD_CONTROLLER_INFO_Extensions
{
    /// <summary>
    /// Decided by the controller's Type field rather than by a Properties bit.
    /// </summary>
    public static bool IsPeripheral(this REWASD_CONTROLLER_INFO instance) => UtilsCommon.IsPeripheral(instance.Type);

    /// <summary>
    /// Example: with Properties = 0x00000009, bits 0x1 and 0x8 are set, so this method and
    /// IsAccelerometerPresent return true while IsGyroscopePresent (mask 0x10) returns false.
    /// </summary>
    public static bool IsAnalogTriggersPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x0000001);

    public static bool IsTriggerRumbleMotorPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000400);

    public static bool IsMotorRumbleMotorPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000200);

    public static bool IsAdaptiveTriggersPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00010000);

    public static bool IsAccelerometerPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000008);

    public static bool IsGyroscopePresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000010);

    public static bool IsTouchpadPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000020);

    public static bool IsBluetoothConnection(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000100);

    public static bool IsTiltMode2(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000040);

    public static bool IsPowerManagementEnabled(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000004);

    public static bool IsPowerDownSupported(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000002);

    public static bool IsSteamExtendedPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00020000);

    public static bool IsMasterAddressPresent(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00001000);

    public static bool IsRightHandDevice(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00400000);

    /// <summary>
    /// Inverted test: true when bit 0x00000800 is clear, so a Properties value of zero reports a
    /// monochrome LED.
    /// </summary>
    public static bool IsMonochromeLed(this REWASD_CONTROLLER_INFO instance) => !Convert.ToBoolean(instance.Properties & 0x00000800);

    public static bool IsControllerPropertyChatpad(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00000080);

    public static bool IsControllerPhysicalOutputAndDebug(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00002000);

    public static bool IsControllerGyroAutomaticCalibrationDisabled(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00008000);

    public static bool IsControllerSupportHardwareGyroCalibration(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00004000);

    public static bool IsControllerExclusiveAccessSupported(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x20000000);

    public static bool IsKeyboardMouseInput(this REWASD_CONTROLLER_INFO instance) => Convert.ToBoolean(instance.Properties & 0x00080000);
}
