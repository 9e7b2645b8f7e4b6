/*
 * Supplies a fixed IBaseController for tests: each public member returns a constant value, a new
 * zeroed array or a literal string, and the class keeps no state, so code that needs a controller
 * can run without a device.
 */
namespace reWASDCommon.Network.HTTP.Test;

using Infrastructure.Enums;
using Interfaces.Controllers;

internal class IBaseControllerTestImpl : IBaseController
{
    public string DataType => "TestControllerVM";
    public string ID => "id";
    /// <summary>
    /// Builds a new four-element array of zeros on each read, so anything a caller writes into it
    /// is gone on the next read.
    /// </summary>
    public ulong[] Ids => new ulong[4];
    public string ContainerIdString => "containerId";
    /// <summary>
    /// Same as Ids: a fresh zeroed array on every read.
    /// </summary>
    public uint[] Types => new uint[4];
    public ControllerFamily ControllerFamily => ControllerFamily.Gamepad;
    public bool HasKeyboardControllers => false;
    public bool HasAnyKeyboardControllers => false;
    public bool HasChatpadControllers => false;
    public bool HasMouseControllers => false;
    public bool HasMouseControllersWithKeypad => false;
    public bool HasMouseControllersWithAnyKeypad => false;
    public bool HasConsumerControllers => false;
    public bool HasSystemControllers => false;
    public bool HasAnyEngineControllers => false;
    public bool HasGamepadControllers => false;
    public bool HasGamepadVibrateControllers => false;
    public bool HasOnlineGamepadVibrateControllers => false;
    public Slot CurrentSlot => Slot.Slot1;
    /// <summary>
    /// Azeron, unrelated to the private ControllerType, which is Unknown.
    /// </summary>
    public ControllerTypeEnum FirstControllerType => ControllerTypeEnum.Azeron;
    public ControllerTypeEnum? FirstGamepadType => null;
    public bool IsApplyForbidden => false;
    public bool IsUnknownControllerType => false;
    public bool IsInvalidControllerType => false;
    public bool IsUnsupportedControllerType => false;
    public bool IsInitializedController => true;
    public bool IsInsideCompositeDevice => false;
    /// <summary>
    /// Nothing in this class reads this member or the other private members that follow.
    /// </summary>
    private ControllerTypeEnum ControllerType => ControllerTypeEnum.Unknown;
    public string ControllerDisplayName => "displayName";
    public bool IsNintendoSwitchJoyConComposite => false;
    public bool HasLED => false;
    public bool IsTriggerRumbleMotorPresent => false;
    public bool IsMotorRumbleMotorPresent => false;
    public bool IsBluetoothConnectionFlagPresent => false;
    private bool IsBatteryLevelPercentPresent => true;
    /// <summary>
    /// Never assigned, so it stays 0.
    /// </summary>
    private byte BatteryLevelPercent { get; }
    private bool IsControllerBatteryBlockVisible => false;
    private BatteryKind ControllerBatteryKind => BatteryKind.Standard;
    private BatteryLevel ControllerBatteryLevel => BatteryLevel.High;
    private BatteryChargingState ControllerBatteryChargingState => BatteryChargingState.Active;
    private ConnectionType ConnectionType => ConnectionType.Wired;
    private byte ControllerConnectionType => 0x10;
    public bool IsGyroscopePresent => true;
    /// <summary>
    /// Reads always return false, and writes are ignored.
    /// </summary>
    public bool IsOnline { get => false; set { } }
}
