/*
 * The UI counterpart of the battery event, tagged EventType.UIBatteryLevel. It carries the level
 * and the optional percent but no charging state. The constructor copies its arguments onto public
 * fields after BaseControllerEvent stores the controller id and name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject]
    public class BatteryLevelChangedUIEvent : BaseControllerEvent
    {
        /// <summary>
        /// Written as the enum member name through StringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public BatteryLevel BatteryLevel;

        public bool IsBatteryLevelPercentPresent;

        /// <summary>
        /// Percent in this range: 0-100;
        /// </summary>
        public byte BatteryLevelPercent;

        public BatteryLevelChangedUIEvent(
                                        string controllerId,
                                        string controllerDisplayName,
                                        BatteryLevel batteryLevel,
                                        bool isBatteryLevelPercentPresent,
                                        byte batteryLevelPercent) :
            base(controllerId, controllerDisplayName, EventType.UIBatteryLevel)
        {
            BatteryLevel = batteryLevel;
            IsBatteryLevelPercentPresent = isBatteryLevelPercentPresent;
            BatteryLevelPercent = batteryLevelPercent;
        }

        internal static BaseEvent GetTestInstance()
        {
            // Sample values: level High, with the percent flag set and 99 percent, which is inside
            // the documented 0-100 range.
            return new BatteryLevelChangedUIEvent("12345", "displayName", BatteryLevel.High, true, 99);
        }
    }
}
