/*
 * Event tagged UIShiftHide; unlike the shift-show event it derives from BaseEvent, so it carries
 * only its own ID field and no display name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ShiftHideUIEvent : BaseEvent
    {
        public string ID;

        public ShiftHideUIEvent(string id)
            : base(EventType.UIShiftHide)
        {
            ID = id;
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new ShiftHideUIEvent("12345");
        }

        #endregion
    }
}
