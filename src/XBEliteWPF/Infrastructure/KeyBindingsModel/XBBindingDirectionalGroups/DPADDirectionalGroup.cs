/*
 * Names the four d-pad buttons as the left, up, right and down directions of a directional group
 * labelled "DPAD". The constructor only passes the host binding collection to the base class.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    public class DPADDirectionalGroup : BaseDirectionalGroup
    {
        public DPADDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "DPAD";

        public override GamepadButton LeftDirection => GamepadButton.BTN_DPAD_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_DPAD_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_DPAD_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_DPAD_DOWN;
    }
}
