// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Local
using System;

namespace XBEliteWPF.Infrastructure;

/// <summary>
/// Readonly struct for storing device info about all ports in all adapters
/// </summary>
public struct SimpleDeviceInfo
{
    /// <summary>
    /// Each capability flag below is one bit of Properties, decoded once in the constructor.
    /// </summary>
    public readonly ulong Id;
    public readonly ushort VendorId;
    public readonly ushort ProductId;
    public readonly uint Type;

    /// <summary>
    /// if a controller has been removed through a call to REWASD_RemovePhysicalDevice,
    /// but maybe may appear again, this flag will be set. 
    /// </summary>
    public bool InvalidDevice;

    // ReSharper disable once UnusedMember.Global
    public readonly Guid ContainerId;

    /// <summary>
    /// Controller has analog triggers
    /// </summary>
    public readonly bool AnalogTriggersPresent;

    /// <summary>
    /// Controller has trigger rumble motors
    /// </summary>
    public readonly bool TriggerRumbleMotorPresent;

    /// <summary>
    /// Controller has motor rumble motors
    /// </summary>
    public readonly bool MotorRumbleMotorPresent;

    /// <summary>
    /// Controller has Gyroscope
    /// </summary>
    public readonly bool GyroscopePresent;

    /// <summary>
    /// Controller has Accelerometer
    /// </summary>
    public readonly bool AccelerometerPresent;

    /// <summary>
    /// Controller has Touchpad
    /// </summary>
    public readonly bool TouchpadPresent;

    /// <summary>
    /// Controller has Adaptive Triggers
    /// </summary>
    public readonly bool AdaptiveTriggersPresent;

    /// <summary>
    /// Controller is connected by Bluetooth
    /// </summary>
    public readonly bool BluetoothConnection;

    /// <summary>
    /// DWORD Value of all device properties
    /// </summary>
    public readonly uint Properties;

    /// <summary>
    /// Controller has more than 28 buttons.
    /// </summary>
    public readonly bool SteamExtendedPresent;

    /// <summary>
    /// Controller layout is right-handed
    /// </summary>
    public readonly bool RightHandDevice;

    /// <summary>
    /// Controller device supports exclusiveAccess feature.
    /// </summary>
    public readonly bool ExclusiveAccessSupport;

    public SimpleDeviceInfo(ulong id, UInt16 vendorId, UInt16 productId, UInt32 type, UInt32 properties, Guid containerId)
    {
        InvalidDevice = false;
        Id = id;
        VendorId = vendorId;
        ProductId = productId;
        Type = type;

        Properties = properties;
        ContainerId = containerId;

        // read bywise stuff from properties value
        AnalogTriggersPresent = Convert.ToBoolean(Properties & 0x00000001);
        TriggerRumbleMotorPresent = Convert.ToBoolean(Properties & 0x00000400);
        MotorRumbleMotorPresent = Convert.ToBoolean(Properties & 0x00000200);
        AdaptiveTriggersPresent = Convert.ToBoolean((Properties & 0x00010000));
        AccelerometerPresent = Convert.ToBoolean((Properties & 0x00000008));
        GyroscopePresent = Convert.ToBoolean((Properties & 0x00000010));
        TouchpadPresent = Convert.ToBoolean((Properties & 0x00000020));
        BluetoothConnection = Convert.ToBoolean(Properties & 0x00000100);
        SteamExtendedPresent = Convert.ToBoolean(Properties & 0x00020000);
        RightHandDevice = Convert.ToBoolean(Properties & 0x00400000);
        ExclusiveAccessSupport = Convert.ToBoolean(Properties & 0x20000000);
    }
}
