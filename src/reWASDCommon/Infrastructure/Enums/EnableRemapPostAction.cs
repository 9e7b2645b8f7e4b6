namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// What follows an enable-remap reply; no code sets one.
/// </summary>
public enum EnableRemapPostAction
{
    None,
}
