/*
 * Describes a connected controller, possibly a composite of several, through identity values,
 * capability flags and status checks. All members are read-only except IsOnline.
 * IBaseCompositeController groups inner controllers that are themselves IBaseController, so
 * composites can nest and answer the same queries as a single device.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.Interfaces.Controllers;

/// <summary>
/// T is constrained to IBaseController, and the composite is itself one, so it fits wherever a
/// single controller is expected.
/// </summary>
public interface IBaseCompositeController<T> : IBaseController where T : IBaseController
{
    List<T> BaseControllers { get; }
}

public interface IBaseController
{
    string DataType { get; }
    string ID { get; }
    ulong[] Ids { get; }
    string ContainerIdString { get; }
    uint[] Types { get; }
    ControllerFamily ControllerFamily { get; }

    bool HasKeyboardControllers { get; }
    bool HasAnyKeyboardControllers { get; }
    bool HasChatpadControllers { get; }
    bool HasMouseControllers { get; }
    bool HasMouseControllersWithKeypad { get; }
    bool HasMouseControllersWithAnyKeypad { get; }
    bool HasConsumerControllers { get; }
    bool HasSystemControllers { get; }
    bool HasAnyEngineControllers { get; }
    bool HasGamepadControllers { get; }
    bool HasGamepadVibrateControllers { get; }
    bool HasOnlineGamepadVibrateControllers { get; }

    Slot CurrentSlot { get; }
    ControllerTypeEnum FirstControllerType { get; }
    /// <summary>
    /// Nullable, unlike FirstControllerType, so an implementation can report that there is no
    /// gamepad type.
    /// </summary>
    ControllerTypeEnum? FirstGamepadType { get; }

    bool IsApplyForbidden { get; }
    bool IsUnknownControllerType { get; }
    bool IsInvalidControllerType { get; }
    bool IsUnsupportedControllerType { get; }
    bool IsInitializedController { get; }
    bool IsInsideCompositeDevice { get; }
    string ControllerDisplayName { get; }
    bool IsNintendoSwitchJoyConComposite { get; }
    bool HasLED { get; }
    bool IsTriggerRumbleMotorPresent { get; }
    bool IsMotorRumbleMotorPresent { get; }
    bool IsBluetoothConnectionFlagPresent { get; }
    bool IsGyroscopePresent { get; }
    /// <summary>
    /// The only settable member, so the online state can change on an existing instance.
    /// </summary>
    bool IsOnline { get; set; }
}
