/*
 * A controller event, tagged EventType.BatteryLevel, that reports battery state as a coarse level,
 * an optional exact percent and a charging state. The constructor copies its last four arguments
 * onto public fields. The controller id and name go to BaseControllerEvent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]

    public class BatteryLevelChangedEvent : BaseControllerEvent
    {
        /// <summary>
        /// StringEnumConverter makes Json.NET write the level as its enum member name rather than
        /// its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BatteryLevel BatteryLevel;

        /// <summary>
        /// Tells readers whether BatteryLevelPercent holds a real value. The percent byte is still
        /// present when this is false.
        /// </summary>
        public bool IsBatteryLevelPercentPresent;

        /// <summary>
        /// Percent in this range: 0-100;
        /// </summary>
        public byte BatteryLevelPercent;

        /// <summary>
        /// Unlike BatteryLevel, this field has no converter attribute.
        /// </summary>
        public BatteryChargingState ChargingState;

        public BatteryLevelChangedEvent(
                                        string controllerID,
                                        string controllerDisplayName,
                                        BatteryLevel batteryLevel,
                                        bool isBatteryLevelPercentPresent,
                                        byte batteryLevelPercent,
                                        BatteryChargingState chargingState) :
            base(controllerID, controllerDisplayName, EventType.BatteryLevel)
        {
            BatteryLevel = batteryLevel;
            IsBatteryLevelPercentPresent = isBatteryLevelPercentPresent;
            BatteryLevelPercent = batteryLevelPercent;
            ChargingState = chargingState;
        }
        internal static BaseEvent GetTestInstance()
        {
            return new BatteryLevelChangedEvent("12345", "controllerName", BatteryLevel.High, true, 99, BatteryChargingState.Active);
        }
    }
}
