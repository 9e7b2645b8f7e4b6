/*
 * Names the physical button behind a mapping, a separate button for digital mode, and a flag for
 * how an unmapped button is handled. The shorter constructors chain to the three-argument one,
 * with the digital mode button defaulting to the main button and NullIfUnmapped defaulting to
 * false.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.Buttons.VirtualToReal
{
    public class RealButton
    {
        public GamepadButton? Button { get; private set; }
        public GamepadButton? DigitalModeButton { get; private set; }
        public bool NullIfUnmapped { get; private set; }
        /// <summary>
        /// No real button stands behind it, as with RealButton(null).
        /// </summary>
        public RealButton() : this(null) { }
        public RealButton(GamepadButton? button) : this(button, button, false) { }
        public RealButton(GamepadButton? button, bool nullIfUnmapped) : this(button, button, nullIfUnmapped) { }
        public RealButton(GamepadButton? button, GamepadButton? digitalModeButton) : this(button, digitalModeButton, false) { }
        public RealButton(GamepadButton? button, GamepadButton? digitalModeButton, bool nullIfUnmapped)
        {
            this.Button = button;
            this.DigitalModeButton = digitalModeButton;
            this.NullIfUnmapped = nullIfUnmapped;
        }
    }
}
