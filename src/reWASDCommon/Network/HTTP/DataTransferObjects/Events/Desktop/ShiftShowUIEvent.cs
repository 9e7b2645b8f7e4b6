/*
 * Controller event tagged UIShiftShow that carries a ShiftInfo plus the Toggle and AlwaysShow
 * flags, all set once by the constructor.
 */
using System;
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ShiftShowUIEvent : BaseControllerEvent
    {
        public ShiftInfo ShiftInfo;

        /// <summary>
        /// This getter-only property reads ShiftInfo.Shift on every access; OptOut serializes
        /// read-only public properties too, so the JSON holds this shift number beside the
        /// ShiftInfo object.
        /// </summary>
        [Obsolete("This property is obsolete and is used only for compatibility reasons")]
        public int Shift => ShiftInfo.Shift;

        public bool Toggle;

        public bool AlwaysShow;

        public ShiftShowUIEvent(string controllerId, string controllerDisplayName, ShiftInfo shiftInfo, bool toggle, bool alwaysShow) : base(controllerId, controllerDisplayName, EventType.UIShiftShow)
        {
            ShiftInfo = shiftInfo;
            Toggle = toggle;
            AlwaysShow = alwaysShow;
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new ShiftShowUIEvent("12345", "displayName", new ShiftInfo(), true, false);
        }

        #endregion
    }
}
