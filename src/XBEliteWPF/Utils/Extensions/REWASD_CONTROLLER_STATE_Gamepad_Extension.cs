/*
 * Copies the gamepad state fields one by one from one struct into another passed by reference.
 */
namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_STATE_Gamepad_Extension
    {
        /// <summary>
        /// result is taken by ref, so the assignments land in the caller's variable and not in a
        /// copy. Any member of result not assigned below keeps its old value, so the copy covers
        /// exactly the fields listed here.
        /// </summary>
        public static void CopyTo(this BelsaZo.REWASD_CONTROLLER_STATE_Gamepad instance, ref BelsaZo.REWASD_CONTROLLER_STATE_Gamepad result)
        {
            // Input values first: buttons, triggers, sticks, tilt, gyro and accelerometer deltas,
            // orientation quaternion, and finger data.
            result.Buttons = instance.Buttons;
            result.LeftTrigger = instance.LeftTrigger;
            result.RightTrigger = instance.RightTrigger;
            result.LeftStickX = instance.LeftStickX;
            result.LeftStickY = instance.LeftStickY;
            result.RightStickX = instance.RightStickX;
            result.RightStickY = instance.RightStickY;
            result.TiltX = instance.TiltX;
            result.TiltY = instance.TiltY;
            result.GyroXDelta = instance.GyroXDelta;
            result.GyroYDelta = instance.GyroYDelta;
            result.GyroZDelta = instance.GyroZDelta;
            result.AccelXDelta = instance.AccelXDelta;
            result.AccelYDelta = instance.AccelYDelta;
            result.AccelZDelta = instance.AccelZDelta;
            result.QuaternionW = instance.QuaternionW;
            result.QuaternionX = instance.QuaternionX;
            result.QuaternionY = instance.QuaternionY;
            result.QuaternionZ = instance.QuaternionZ;
            result.LeftFinger = instance.LeftFinger;
            result.RightFinger = instance.RightFinger;
            // Output values are copied too: rumble and trigger motors and LED colours. The target
            // therefore takes the source's feedback state along with its input.
            result.LeftMotor = instance.LeftMotor;
            result.RightMotor = instance.RightMotor;
            result.LeftTriggerMotor = instance.LeftTriggerMotor;
            result.RightTriggerMotor = instance.RightTriggerMotor;
            result.RedLed = instance.RedLed;
            result.GreenLed = instance.GreenLed;
            result.BlueLed = instance.BlueLed;
            result.UserLeds = instance.UserLeds;
            // One DS3 pressure value per pressure-sensitive button, each copied on its own.
            result.DS3PressureCross = instance.DS3PressureCross;
            result.DS3PressureCircle = instance.DS3PressureCircle;
            result.DS3PressureSquare = instance.DS3PressureSquare;
            result.DS3PressureTriangle = instance.DS3PressureTriangle;
            result.DS3PressureL1 = instance.DS3PressureL1;
            result.DS3PressureR1 = instance.DS3PressureR1;
            result.DS3PressureDpadUp = instance.DS3PressureDpadUp;
            result.DS3PressureDpadDown = instance.DS3PressureDpadDown;
            result.DS3PressureDpadLeft = instance.DS3PressureDpadLeft;
            result.DS3PressureDpadRight = instance.DS3PressureDpadRight;
        }
    }
}
