/*
 * An emulator event tagged EmulatorEventType.Vibrate that carries four byte strengths: the left
 * and right motors and the left and right trigger motors. The constructor copies each argument to
 * the field of the same name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator
{
    [JsonObject]
    public class VibrateEvent : EmulatorEvent
    {
        /// <summary>
        /// Each value is a byte, so it is limited to 0-255.
        /// </summary>
        public byte LeftMotor;
        public byte RightMotor;
        public byte LeftTriggerMotor;
        public byte RightTriggerMotor;

        public VibrateEvent(
                                        byte leftMotor,
                                        byte rightMotor,
                                        byte leftTriggerMotor,
                                        byte rightTriggerMotor) :
            base(EmulatorEventType.Vibrate)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
            LeftTriggerMotor = leftTriggerMotor;
            RightTriggerMotor = rightTriggerMotor;
        }
    }
}
