using System;

namespace BelsaZo
{
    /// <summary>
    /// Bits of REWASD_CONTROLLER_STATE_Gamepad.Buttons[0], bit n for remap index n: the triggers are 26
    /// and 27, the touch zones the quadrant slots 12 to 15 (top-left to bottom-right). The two gesture
    /// bits have no index in the code and follow the last slot, 31.
    /// </summary>
    [Flags]
    public enum GamepadButtonIndex : ulong
    {
        REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD1 = 1ul << 12,
        REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD2 = 1ul << 13,
        REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD3 = 1ul << 14,
        REWASD_CTRLR_BUTTON_BTN_TOUCH_ZONE_PAD4 = 1ul << 15,
        REWASD_CTRLR_BUTTON_LT = 1ul << 26,
        REWASD_CTRLR_BUTTON_RT = 1ul << 27,
        REWASD_CTRLR_BUTTON_BTN_GESTURE_ONE_HANDS = 1ul << 32,
        REWASD_CTRLR_BUTTON_BTN_GESTURE_TWO_HANDS = 1ul << 33,
    }
}
