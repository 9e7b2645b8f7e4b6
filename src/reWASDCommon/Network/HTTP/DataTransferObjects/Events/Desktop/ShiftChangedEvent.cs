/*
 * Controller event tagged ShiftChanged that carries the new shift as a plain int field next to the
 * base controller id and name.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ShiftChangedEvent : BaseControllerEvent
    {
        /// <summary>
        /// This is a public field, so OptOut serializes it along with the properties; the sample
        /// sends 0.
        /// </summary>
        public int Shift;

        public ShiftChangedEvent(string controllerId, string controllerDisplayName, int shift) : base(controllerId, controllerDisplayName, EventType.ShiftChanged)
        {
            Shift = shift;
        }

        #region TEST_INSTANCE

        internal static BaseEvent GetTestInstance()
        {
            return new ShiftChangedEvent("12345", "displayName", 0);
        }

        #endregion
    }
}
