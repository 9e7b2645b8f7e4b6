/*
 * Controller event tagged UISlotChanged that carries the same slot, game name and config name as
 * the non-UI slot event, but with a different event type.
 */
using BelsaZo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Network.HTTP.Interfaces;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SlotChangedUIEvent : BaseControllerEvent
    {
        /// <summary>
        /// Serialized as the enum name through StringEnumConverter, so Slot.Slot1 appears as
        /// "Slot1" in the JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] public Slot Slot;
        public string GameName;
        public string ConfigName;
        
        /// <summary>
        /// With a null gamepadProfile, both name fields stay null; ConfigName takes the profile's
        /// ProfileName value.
        /// </summary>
        public SlotChangedUIEvent(string controllerId, string controllerDisplayName, IGamepadProfile gamepadProfile, Slot slot, REWASD_CONTROLLER_PROFILE? profile) : 
            base(controllerId, controllerDisplayName, EventType.UISlotChanged)
        {
            GameName = gamepadProfile?.GameName;
            ConfigName = gamepadProfile?.ProfileName;
            Slot = slot;
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new SlotChangedUIEvent("12345", "displayName", new Test.IGamepadProfileTestImpl(), Slot.Slot1, new REWASD_CONTROLLER_PROFILE());
        }

        #endregion
    }
}
