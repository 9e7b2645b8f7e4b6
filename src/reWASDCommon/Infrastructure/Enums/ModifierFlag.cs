using System;

namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Modifiers of a virtual gamepad mapping.
/// </summary>
[Flags]
public enum ModifierFlag
{
    None = 0,
}
