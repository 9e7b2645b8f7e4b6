/*
 * Controller event tagged SlotChanged that reports the active slot and the game and config names
 * read from the gamepad profile at construction time.
 */
using BelsaZo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Network.HTTP.Interfaces;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class SlotChangedEvent : BaseControllerEvent
    {
        /// <summary>
        /// StringEnumConverter writes the slot by its enum name rather than its number, so
        /// Slot.Slot1 becomes "Slot1".
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))] public Slot Slot;
        public string GameName;
        public string ConfigName;

        /// <summary>
        /// A null gamepadProfile leaves GameName and ConfigName null; ConfigName is copied from the
        /// profile's ProfileName.
        /// </summary>
        public SlotChangedEvent(string controllerID, string controllerDisplayName, IGamepadProfile gamepadProfile, Slot slot, REWASD_CONTROLLER_PROFILE? profile) : 
            base(controllerID, controllerDisplayName, EventType.SlotChanged)
        {
            GameName = gamepadProfile?.GameName;
            ConfigName = gamepadProfile?.ProfileName;
            Slot = slot;
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new SlotChangedEvent("12345", "displayName", new Test.IGamepadProfileTestImpl(), Slot.Slot1, new REWASD_CONTROLLER_PROFILE());
        }

        #endregion
    }
}
