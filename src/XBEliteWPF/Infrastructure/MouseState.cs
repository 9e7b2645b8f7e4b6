/*
 * Holds a mouse input snapshot (pressed buttons as key scan codes, pointer and wheel deltas) and
 * converts it to and from the native REWASD_CONTROLLER_STATE_Mouse struct. Add merges another
 * snapshot by appending its buttons and keeping, per axis, the delta farther from zero.
 * GetFromCoreState copies only the four deltas, while GetCoreState also packs PressedButtons into
 * the native button byte.
 */
using BelsaZo;
using JetBrains.Annotations;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;


namespace XBEliteWPF.Infrastructure
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), JsonObject]
    public class MouseState
    {
        public List<KeyScanCodeV2> PressedButtons { get; set; } = new List<KeyScanCodeV2>();
        public long MouseXDelta { get; set; }
        public long MouseYDelta { get; set; }

        public long WheelXDelta { get; set; }
        public long WheelYDelta { get; set; }

        /// <summary>
        /// Returns the argument with larger magnitude, and val2 on ties: 5 and -7 give -7.
        /// long.MinValue makes Math.Abs throw OverflowException.
        /// </summary>
        private long GetMaxValue(long val1, long val2)
        {
            if (Math.Abs(val1) > Math.Abs(val2))
                return val1;

            return val2;
        }

        public void Add(MouseState value)
        {
            this.PressedButtons.AddRange(value.PressedButtons);

            this.MouseXDelta = GetMaxValue(this.MouseXDelta, value.MouseXDelta);
            this.MouseYDelta = GetMaxValue(this.MouseYDelta, value.MouseYDelta);

            this.WheelXDelta = GetMaxValue(this.WheelXDelta, value.WheelXDelta);
            this.WheelYDelta = GetMaxValue(this.WheelYDelta, value.WheelYDelta);
        }

        /// <summary>
        /// PressedButtons is not rebuilt from the native state and keeps whatever it held.
        /// </summary>
        public void GetFromCoreState(ref REWASD_CONTROLLER_STATE_Mouse coreState)
        {
            this.MouseXDelta = coreState.MouseXDelta;
            this.MouseYDelta = coreState.MouseYDelta;
            
            this.WheelXDelta = coreState.WheelXDelta;
            this.WheelYDelta = coreState.WheelYDelta;
        }

        public REWASD_CONTROLLER_STATE_Mouse GetCoreState(ControllerTypeEnum type)
        {
            REWASD_CONTROLLER_STATE_Mouse coreState = new REWASD_CONTROLLER_STATE_Mouse();
            coreState.MouseXDelta = this.MouseXDelta;
            coreState.MouseYDelta = this.MouseYDelta;
            coreState.WheelXDelta = this.WheelXDelta;
            coreState.WheelYDelta = this.WheelYDelta;
            
            foreach (KeyScanCodeV2 pressedBtn in PressedButtons)
            {
                byte serviceDevBtnIndex = (byte)KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(pressedBtn);
                // Each button sets bit serviceDevBtnIndex of a one-byte mask, so index 2 adds
                // 0x04. Indexes of 8 or more fall outside the byte and are dropped by the cast.
                coreState.Buttons |= (byte)(1 << serviceDevBtnIndex);
            }

            return coreState;
        }
    }
}
