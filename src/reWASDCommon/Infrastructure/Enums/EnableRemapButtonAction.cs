namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// What a button of an enable-remap reply dialog does.
/// </summary>
public enum EnableRemapButtonAction
{
    NoAction,
    ConfigIsEmpty,
    JumpToLayerDeadEnd,
    SteamExtended,
    ExternalDeviceError,
    VirtualUsbHubError,
    UnmappedMouseInformational,
    UnmappedMouseApplyWithConfigChanges,
    UnmappedMouseApplyWithoutConfigChanges,
    UnmappedMouseApplyInCaseConfigCantBeChanged,
}
