/*
 * Event tagged LicenseChanged that pairs a LicenseCheckResult with an OnlineActivation flag; under
 * OptOut, both public properties go into the JSON, and the result goes in as a nested object.
 */
using Newtonsoft.Json;
using XBEliteWPF.License.Licensing.ComStructures;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LicenseChangedEvent : BaseEvent
    {
        public LicenseCheckResult Result { get; set; }
        public bool OnlineActivation { get; set; }

        public LicenseChangedEvent(LicenseCheckResult result, bool onlineActivation) 
            : base(EventType.LicenseChanged)
        {
            Result = result;
            OnlineActivation = onlineActivation;
        }

        #region TEST_INSTANCE

        /// <summary>
        /// Sample pairs a default LicenseCheckResult with OnlineActivation set to true.
        /// </summary>
        internal static BaseEvent GetTestInstance()
        {
            return new LicenseChangedEvent(new LicenseCheckResult(), true);
        }

        #endregion
    }
}
