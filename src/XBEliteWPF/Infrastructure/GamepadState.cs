/*
 * Holds one gamepad's full input and output snapshot (triggers, sticks, tilt, gyro and
 * accelerometer deltas, touch fingers, orientation quaternion, rumble motors, LEDs, DS3 pressure
 * bytes) plus a list of pressed buttons, and serializes it with Newtonsoft.Json. GetFromCoreState
 * fills the scalar fields from the native REWASD_CONTROLLER_STATE_Gamepad. GetCoreState builds a
 * new native struct back, turning PressedButtons into bits of its first Buttons word. Add merges
 * another snapshot into this one field by field, keeping the stronger value, so several sources
 * can be combined before conversion. GetDS3AnalogPressureFromGamepadButton and
 * GetSteamTrackpadCoordinates read derived values out of the stored fields.
 */
using BelsaZo;
using JetBrains.Annotations;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.MacroCompilers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.Extensions;


namespace XBEliteWPF.Infrastructure
{
    /// <summary>
    /// JsonObject makes Newtonsoft.Json serialize every public property here, and UsedImplicitly
    /// tells JetBrains analysis not to flag these members as unused.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers), JsonObject]
    public class GamepadState
    {
        /// <summary>
        /// Raw button word taken from Buttons[0] of the native state. GetCoreState does not write
        /// it back, and GetSteamTrackpadCoordinates reads bits 18 and 19 from it as Steam Deck
        /// touch gates.
        /// </summary>
        public ulong ServiceButtonsState { get; set; }

        /// <summary>
        /// Unsigned trigger values, so Add merges them with a plain Math.Max.
        /// </summary>
        public ushort LeftTrigger { get; set; }
        public ushort RightTrigger { get; set; }

        /// <summary>
        /// Signed stick axes, where Add keeps whichever of the two values lies farther from zero,
        /// sign included.
        /// </summary>
        public short LeftStickX { get; set; }
        public short LeftStickY { get; set; }
        public short RightStickX { get; set; }
        public short RightStickY { get; set; }
        public short AdditionalStickX { get; set; }
        public short AdditionalStickY { get; set; }

        public short TiltX { get; set; }
        public short TiltY { get; set; }
        
        /// <summary>
        /// Gyro and accelerometer deltas are 64-bit signed values, merged by magnitude like the
        /// sticks.
        /// </summary>
        public long GyroXDelta { get; set; }
        public long GyroYDelta { get; set; }
        public long GyroZDelta { get; set; }

        public long AccelXDelta { get; set; }
        public long AccelYDelta { get; set; }
        public long AccelZDelta { get; set; }

        /// <summary>
        /// Touch coordinates. GetSteamTrackpadCoordinates treats an X and Y of both 0 as no finger,
        /// and 0x7FFF as the centre.
        /// </summary>
        public ushort LeftFingerX { get; set; }
        public ushort LeftFingerY { get; set; }
        public ushort RightFingerX { get; set; }
        public ushort RightFingerY { get; set; }

        /// <summary>
        /// Orientation quaternion, copied in both conversions. Add leaves it unchanged, so a merge
        /// keeps this instance's values.
        /// </summary>
        public float QuaternionW { get; set; }
        public float QuaternionX { get; set; }
        public float QuaternionY { get; set; }
        public float QuaternionZ { get; set; }

        /// <summary>
        /// Output bytes for motors and LEDs. Because they are never negative, Add's magnitude merge
        /// is an ordinary maximum for them.
        /// </summary>
        public byte LeftMotor { get; set; }
        public byte RightMotor { get; set; }
        public byte LeftTriggerMotor { get; set; }
        public byte RightTriggerMotor { get; set; }
        public byte RedLed { get; set; }
        public byte GreenLed { get; set; }
        public byte BlueLed { get; set; }
        public byte UserLeds { get; set; }

        /// <summary>
        /// Per-button pressure bytes. For Steam Deck types, Cross, Circle, Triangle and L1 are also
        /// read as trackpad X and Y values when service bits 18 and 19 are set.
        /// </summary>
        public byte DS3PressureCross { get; set; }
        public byte DS3PressureCircle { get; set; }
        public byte DS3PressureSquare { get; set; }
        public byte DS3PressureTriangle { get; set; }
        public byte DS3PressureL1 { get; set; }
        public byte DS3PressureR1 { get; set; }
        public byte DS3PressureDpadUp { get; set; }
        public byte DS3PressureDpadDown { get; set; }
        public byte DS3PressureDpadLeft { get; set; }
        public byte DS3PressureDpadRight { get; set; }

        /// <summary>
        /// Starts as an empty list, not null. Add appends without removing duplicates, which does
        /// no harm in GetCoreState because it ORs bits.
        /// </summary>
        public List<GamepadButtonDescription> PressedButtons { get; set; } = new List<GamepadButtonDescription>();
        /// <summary>
        /// Returns the argument with the larger absolute value, and val2 on a tie: -30000 and 20000
        /// give -30000, while -5 and 5 give 5. Widening to long keeps Math.Abs from overflowing on
        /// short.MinValue.
        /// </summary>
        private short GetMaxValue(short val1, short val2)
        {
            if (Math.Abs((long)val1) > Math.Abs((long)val2))
                return val1;

            return val2;
        }

        /// <summary>
        /// For unsigned values this is an ordinary maximum, with val2 returned when they are equal.
        /// </summary>
        private ushort GetMaxValue(ushort val1, ushort val2)
        {
            if (Math.Abs(val1) > Math.Abs(val2))
                return val1;

            return val2;
        }

        /// <summary>
        /// Same rule for 64-bit deltas. Math.Abs throws OverflowException if either argument is
        /// long.MinValue.
        /// </summary>
        private long GetMaxValue(long val1, long val2)
        {
            if (Math.Abs(val1) > Math.Abs(val2))
                return val1;

            return val2;
        }

        /// <summary>
        /// Merges value into this instance in place. PressedButtons grows by value's list, and each
        /// numeric field takes the stronger of the two values: LeftStickX 1000 with an incoming
        /// -4000 becomes -4000, and LeftTrigger 200 with 150 stays 200. ServiceButtonsState and the
        /// quaternion are not touched, and value must not be null.
        /// </summary>
        public void Add(GamepadState value)
        {
            this.PressedButtons.AddRange(value.PressedButtons);

            this.LeftTrigger = Math.Max(this.LeftTrigger, value.LeftTrigger);
            this.RightTrigger = Math.Max(this.RightTrigger, value.RightTrigger);

            this.LeftStickX = GetMaxValue(this.LeftStickX, value.LeftStickX);
            this.LeftStickY = GetMaxValue(this.LeftStickY, value.LeftStickY);
            this.RightStickX = GetMaxValue(this.RightStickX, value.RightStickX);
            this.RightStickY = GetMaxValue(this.RightStickY, value.RightStickY);
            this.TiltX = GetMaxValue(this.TiltX, value.TiltX);
            this.TiltY = GetMaxValue(this.TiltY, value.TiltY);

            this.GyroXDelta = GetMaxValue(this.GyroXDelta, value.GyroXDelta);
            this.GyroYDelta = GetMaxValue(this.GyroYDelta, value.GyroYDelta);
            this.GyroZDelta = GetMaxValue(this.GyroZDelta, value.GyroZDelta);

            this.AccelXDelta = GetMaxValue(this.AccelXDelta, value.AccelXDelta);
            this.AccelYDelta = GetMaxValue(this.AccelYDelta, value.AccelYDelta);
            this.AccelZDelta = GetMaxValue(this.AccelZDelta, value.AccelZDelta);

            this.LeftFingerX = GetMaxValue(this.LeftFingerX, value.LeftFingerX);
            this.LeftFingerY = GetMaxValue(this.LeftFingerY, value.LeftFingerY);
            this.RightFingerX = GetMaxValue(this.RightFingerX, value.RightFingerX);
            this.RightFingerY = GetMaxValue(this.RightFingerY, value.RightFingerY);

            // The merge result of two bytes is always one of them, so casting back to byte loses
            // nothing.
            this.LeftMotor = (byte)GetMaxValue(this.LeftMotor, value.LeftMotor);
            this.RightMotor = (byte)GetMaxValue(this.RightMotor, value.RightMotor);
            this.LeftTriggerMotor = (byte)GetMaxValue(this.LeftTriggerMotor, value.LeftTriggerMotor);
            this.RightTriggerMotor = (byte)GetMaxValue(this.RightTriggerMotor, value.RightTriggerMotor);
            this.RedLed = (byte)GetMaxValue(this.RedLed, value.RedLed);
            this.GreenLed = (byte)GetMaxValue(this.GreenLed, value.GreenLed);
            this.BlueLed = (byte)GetMaxValue(this.BlueLed, value.BlueLed);
            this.UserLeds = (byte)GetMaxValue(this.UserLeds, value.UserLeds);

            this.DS3PressureCross = (byte)GetMaxValue(this.DS3PressureCross, value.DS3PressureCross);
            this.DS3PressureCircle = (byte)GetMaxValue(this.DS3PressureCircle, value.DS3PressureCircle);
            this.DS3PressureSquare = (byte)GetMaxValue(this.DS3PressureSquare, value.DS3PressureSquare);
            this.DS3PressureTriangle = (byte)GetMaxValue(this.DS3PressureTriangle, value.DS3PressureTriangle);
            this.DS3PressureL1 = (byte)GetMaxValue(this.DS3PressureL1, value.DS3PressureL1);
            this.DS3PressureR1 = (byte)GetMaxValue(this.DS3PressureR1, value.DS3PressureR1);
            this.DS3PressureDpadUp = (byte)GetMaxValue(this.DS3PressureDpadUp, value.DS3PressureDpadUp);
            this.DS3PressureDpadDown = (byte)GetMaxValue(this.DS3PressureDpadDown, value.DS3PressureDpadDown);
            this.DS3PressureDpadLeft = (byte)GetMaxValue(this.DS3PressureDpadLeft, value.DS3PressureDpadLeft);
            this.DS3PressureDpadRight = (byte)GetMaxValue(this.DS3PressureDpadRight, value.DS3PressureDpadRight);
        }

        /// <summary>
        /// Overwrites every scalar field from the native struct, which is passed by ref so it is
        /// not copied, and Buttons must hold at least one element. PressedButtons is left as it is,
        /// so the button state read here lives only in ServiceButtonsState.
        /// </summary>
        public void GetFromCoreState(ref REWASD_CONTROLLER_STATE_Gamepad coreState)
        {
            this.ServiceButtonsState = coreState.Buttons[0];
            this.LeftTrigger = coreState.LeftTrigger;
            this.RightTrigger = coreState.RightTrigger;
            this.LeftStickX = coreState.LeftStickX;
            this.LeftStickY = coreState.LeftStickY;
            this.RightStickX = coreState.RightStickX;
            this.RightStickY = coreState.RightStickY;
            
            this.TiltX = coreState.TiltX;
            this.TiltY = coreState.TiltY;

            this.GyroXDelta = coreState.GyroXDelta;
            this.GyroYDelta = coreState.GyroYDelta;
            this.GyroZDelta = coreState.GyroZDelta;
            this.AccelXDelta = coreState.AccelXDelta;
            this.AccelYDelta = coreState.AccelYDelta;
            this.AccelZDelta = coreState.AccelZDelta;
            // The native state nests finger position in REWASD_FINGER_DATA, and here it is
            // flattened into four properties.
            this.LeftFingerX = coreState.LeftFinger.X;
            this.LeftFingerY = coreState.LeftFinger.Y;
            this.RightFingerX = coreState.RightFinger.X;
            this.RightFingerY = coreState.RightFinger.Y;

            this.QuaternionW = coreState.QuaternionW;
            this.QuaternionX = coreState.QuaternionX;
            this.QuaternionY = coreState.QuaternionY;
            this.QuaternionZ = coreState.QuaternionZ;

            this.LeftMotor = coreState.LeftMotor;
            this.RightMotor = coreState.RightMotor;
            this.LeftTriggerMotor = coreState.LeftTriggerMotor;
            this.RightTriggerMotor = coreState.RightTriggerMotor;
            this.RedLed = coreState.RedLed;
            this.GreenLed = coreState.GreenLed;
            this.BlueLed = coreState.BlueLed;
            this.UserLeds = coreState.UserLeds;
            this.DS3PressureCross = coreState.DS3PressureCross;
            this.DS3PressureCircle = coreState.DS3PressureCircle;
            this.DS3PressureSquare = coreState.DS3PressureSquare;
            this.DS3PressureTriangle = coreState.DS3PressureTriangle;
            this.DS3PressureL1 = coreState.DS3PressureL1;
            this.DS3PressureR1 = coreState.DS3PressureR1;
            this.DS3PressureDpadUp = coreState.DS3PressureDpadUp;
            this.DS3PressureDpadDown = coreState.DS3PressureDpadDown;
            this.DS3PressureDpadLeft = coreState.DS3PressureDpadLeft;
            this.DS3PressureDpadRight = coreState.DS3PressureDpadRight;
        }

        /// <summary>
        /// Builds a fresh native struct from this snapshot, with type deciding where each pressed
        /// button lands in the bit mask. ServiceButtonsState is not copied, so the resulting
        /// Buttons word comes only from PressedButtons.
        /// </summary>
        public REWASD_CONTROLLER_STATE_Gamepad GetCoreState(ControllerTypeEnum type)
        {
            REWASD_CONTROLLER_STATE_Gamepad coreState = new REWASD_CONTROLLER_STATE_Gamepad();

            coreState.LeftTrigger = this.LeftTrigger;
            coreState.RightTrigger = this.RightTrigger;
            coreState.LeftStickX = this.LeftStickX;
            coreState.LeftStickY = this.LeftStickY;
            coreState.RightStickX = this.RightStickX;
            coreState.RightStickY = this.RightStickY;
            
            coreState.TiltX = this.TiltX;
            coreState.TiltY = this.TiltY;

            coreState.GyroXDelta = this.GyroXDelta;
            coreState.GyroYDelta = this.GyroYDelta;
            coreState.GyroZDelta = this.GyroZDelta;
            coreState.AccelXDelta = this.AccelXDelta;
            coreState.AccelYDelta = this.AccelYDelta;
            coreState.AccelZDelta = this.AccelZDelta;

            coreState.QuaternionW = this.QuaternionW;
            coreState.QuaternionX = this.QuaternionX;
            coreState.QuaternionY = this.QuaternionY;
            coreState.QuaternionZ = this.QuaternionZ;

            // Finger records start from CreateBlankInstance, so fields other than X and Y keep
            // their blank values.
            REWASD_FINGER_DATA leftFinger = REWASD_FINGER_DATA.CreateBlankInstance();
            leftFinger.X = this.LeftFingerX;
            leftFinger.Y = this.LeftFingerY;
            coreState.LeftFinger = leftFinger;

            REWASD_FINGER_DATA rightFinger = REWASD_FINGER_DATA.CreateBlankInstance();
            rightFinger.X = this.RightFingerX;
            rightFinger.Y = this.RightFingerY;
            coreState.RightFinger = rightFinger;

            coreState.LeftMotor = this.LeftMotor;
            coreState.RightMotor = this.RightMotor;
            coreState.LeftTriggerMotor = this.LeftTriggerMotor;
            coreState.RightTriggerMotor = this.RightTriggerMotor;
            coreState.RedLed = this.RedLed;
            coreState.GreenLed = this.GreenLed;
            coreState.BlueLed = this.BlueLed;
            coreState.UserLeds = this.UserLeds;
            coreState.DS3PressureCross = this.DS3PressureCross;
            coreState.DS3PressureCircle = this.DS3PressureCircle;
            coreState.DS3PressureSquare = this.DS3PressureSquare;
            coreState.DS3PressureTriangle = this.DS3PressureTriangle;
            coreState.DS3PressureL1 = this.DS3PressureL1;
            coreState.DS3PressureR1 = this.DS3PressureR1;
            coreState.DS3PressureDpadUp = this.DS3PressureDpadUp;
            coreState.DS3PressureDpadDown = this.DS3PressureDpadDown;
            coreState.DS3PressureDpadLeft = this.DS3PressureDpadLeft;
            coreState.DS3PressureDpadRight = this.DS3PressureDpadRight;

            // Two words are allocated, but only Buttons[0] receives bits below.
            coreState.Buttons = new ulong[2];

            foreach (GamepadButtonDescription pressedBtnDescription in PressedButtons)
            {
                // Bit index for this button under the given controller type, taken from the macro
                // compiler's button numbering.
                int bitPosition = MacroCompiler.GetGamepadButtonIndex(pressedBtnDescription.Button, type, false, true, false);
                // Each pressed button sets its own bit, so index 3 adds 0x8. C# takes a ulong
                // shift count modulo 64, so an index of 64 or more wraps to a low bit.
                coreState.Buttons[0] |= (((ulong)1) << bitPosition);
            }

            return coreState;
        }

        /// <summary>
        /// Returns the pressure byte stored for the ten pressure-sensitive buttons listed, and
        /// every other button yields 0.
        /// </summary>
        public byte GetDS3AnalogPressureFromGamepadButton(GamepadButton btn)
        {
            switch(btn)
            {
                case GamepadButton.BUTTON_1:
                    return DS3PressureCross;
                case GamepadButton.BUTTON_2:
                    return DS3PressureCircle;
                case GamepadButton.BUTTON_3:
                    return DS3PressureSquare;
                case GamepadButton.BUTTON_4:
                    return DS3PressureTriangle;
                case GamepadButton.BTN_DPAD_UP:
                    return DS3PressureDpadUp;
                case GamepadButton.BTN_DPAD_DOWN:
                    return DS3PressureDpadDown;
                case GamepadButton.BTN_DPAD_LEFT:
                    return DS3PressureDpadLeft;
                case GamepadButton.BTN_DPAD_RIGHT:
                    return DS3PressureDpadRight;
                case GamepadButton.BUTTON_5:
                    return DS3PressureL1;
                case GamepadButton.BUTTON_6:
                    return DS3PressureR1;
            }

            return 0;
        }

        /// <summary>
        /// Reports signed trackpad coordinates for Steam controller types, returning false with
        /// every output cleared for any other type and true otherwise. IsSteam types read the
        /// finger fields, and IsSteamDeck types read pressure bytes gated by service bits. The two
        /// checks run one after the other, so if both matched, Deck values that are present would
        /// replace the finger ones.
        /// </summary>
        public bool GetSteamTrackpadCoordinates(ControllerTypeEnum controllerType, out bool leftTrackpadFingerPresent, out int leftTrackpadX, out int lefttTrackpadY, 
            out bool rightTrackpadFingerPresent, out int righttTrackpadX, out int righttTrackpadY)
        {
            // Outputs are set first because C# requires every out parameter to be assigned before
            // any return.
            leftTrackpadFingerPresent = false;
            rightTrackpadFingerPresent = false;

            leftTrackpadX = 0;
            lefttTrackpadY = 0;
            righttTrackpadX = 0;
            righttTrackpadY = 0;

            if (!controllerType.IsAnySteam())
            {
                return false;
            }

            // BitConverter emits bytes in machine order, so on a little-endian machine BitArray
            // index n matches bit n of ServiceButtonsState.
            BitArray serviceButtonMask = new BitArray(BitConverter.GetBytes(ServiceButtonsState));
            
            if (controllerType.IsSteam())
            {
                // A finger position of exactly 0,0 counts as no touch, and any other value is
                // reported.
                if (LeftFingerX != 0 || LeftFingerY != 0)
                {
                    leftTrackpadFingerPresent = true;
                    // Re-centres around 0x7FFF and flips Y so up is positive. Raw X 0 gives -32767
                    // and 0xFFFF gives 32768, while raw Y 0 gives 32767 and 0x7FFF gives 0.
                    leftTrackpadX = LeftFingerX - 0x7FFF;
                    lefttTrackpadY = 0x7FFF - LeftFingerY;
                }

                if (RightFingerX != 0 || RightFingerY != 0)
                {
                    rightTrackpadFingerPresent = true;
                    righttTrackpadX = RightFingerX - 0x7FFF;
                    righttTrackpadY = 0x7FFF - RightFingerY;
                }
            }
            
            if (controllerType.IsSteamDeck())
            {
                // Bit 18 gates the left pad and bit 19 the right, and with the bit clear the
                // pressure bytes are ignored.
                if (serviceButtonMask.Get(18))
                {
                    if (DS3PressureCross != 0 || DS3PressureCircle != 0)
                    {
                        leftTrackpadFingerPresent = true;
                        // Scales a byte 0..255 to about -32767..32767 with integer math,
                        // multiplying before dividing to keep precision: 255 gives 32767, and 128
                        // gives 16447*2-32767 = 127.
                        leftTrackpadX = DS3PressureCross * 0x7FFF / 255 * 2 - 0x7FFF;
                        lefttTrackpadY = DS3PressureCircle * 0x7FFF / 255 * 2 - 0x7FFF;
                    }
                }
                
                if (serviceButtonMask.Get(19))
                {
                    if (DS3PressureTriangle != 0 || DS3PressureL1 != 0)
                    {
                        rightTrackpadFingerPresent = true;
                        righttTrackpadX = DS3PressureTriangle * 0x7FFF / 255 * 2 - 0x7FFF;
                        righttTrackpadY = DS3PressureL1 * 0x7FFF / 255 * 2 - 0x7FFF;
                    }
                }
            }

            // True means only that the type is a Steam one, so check the FingerPresent flags
            // before using coordinates.
            return true;
        }
    }
}
