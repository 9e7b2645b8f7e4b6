/*
 * Holds virtual mouse sensitivity, deflection, acceleration and wheel deflection, defaulting to 4,
 * 8, 8 and 13.
 */
using JetBrains.Annotations;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct MouseData
    {
        public ushort MouseSensitivity;
        public ushort MouseDeflection;
        public ushort MouseAcceleration;
        public ushort WheelDeflection;

        /// <summary>
        /// new MouseData() without arguments skips these defaults and leaves all four fields at 0.
        /// </summary>
        public MouseData(ushort mouseSensitivityValue = 0x4, ushort mouseDeflectionValue = 0x8, ushort mouseAccelerationValue = 0x8, ushort wheelDeflectionValue = 0xD)
        {
            MouseSensitivity = mouseSensitivityValue;
            MouseDeflection = mouseDeflectionValue;
            MouseAcceleration = mouseAccelerationValue;
            WheelDeflection = wheelDeflectionValue;
        }
    }
}
