/*
 * Extends the single-button timed macro with a list of buttons a subclass may choose from; the
 * constructor only forwards to the base.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseDurationMultiGamepadButtonMacro : BaseDurationGamepadButtonMacro
{
    protected BaseDurationMultiGamepadButtonMacro() { }

    protected BaseDurationMultiGamepadButtonMacro(uint duration, GamepadButton gamepadButton, 
        uint step = 10, uint minDuration = 10, uint maxDuration = UInt32.MaxValue)
        : base(duration, gamepadButton, step, minDuration, maxDuration) 
    {
    }

    /// <summary>
    /// Not marked for JSON, so under opt-in serialization each subclass computes this list rather
    /// than storing it.
    /// </summary>
    public abstract List<GamepadButton> PossibleButtons { get; }
}
