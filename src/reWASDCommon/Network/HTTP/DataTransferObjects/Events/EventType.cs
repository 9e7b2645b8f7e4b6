/*
 * Lists the kinds of event the engine reports over HTTP. The StringEnumConverter writes each value
 * as its member name, not its number, so adding or reordering members leaves the JSON for existing
 * events unchanged. The UI-prefixed members stand beside their plain counterparts as separate
 * values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events;

/// <summary>
/// Event types travel as member names (BaseEvent.Type), so renaming one breaks readers of that
/// JSON.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum EventType
{
    AllControllersDisconnected,
    BatteryLevel,
    CompositeSettingsChanged,
    ConfigApplied,
    ConfigDeleted,
    ConfigRenamed,
    ConfigSaved,
    ControllerAdded,
    ControllerChanged,
    ControllerRemoved,
    ControllerStateChanged,
    ExternalDeviceFirmwareOutdated,
    ExternalDevicesChanged,
    GameDeleted,
    GameRenamed,
    GyroCalibrationFinished,
    Heartbeat,
    HoneypotPairingRejected,
    LicenseChanged,
    ProfileRelationsChangedByEngine,
    RemapStateChanged,
    ServiceProfilesChanged,
    ShiftChanged,
    SlotChanged,
    UIAllControllersDisconnected,
    UIBatteryLevel,
    UIControllerAdded,
    UIControllerRemoved,
    UIRemapOff,
    UIShiftHide,
    UIShiftShow,
    UISlotChanged,
}
