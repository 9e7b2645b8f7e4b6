/*
 * A system event tagged SystemEventType.InputLanguage. The constructor stores its localeId
 * argument in the LID property, and LID is the name it serializes under.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System
{
    [JsonObject]
    public class InputLocaleIdChangedEvent : SystemEvent
    {
        public uint LID { get; set; }

        public InputLocaleIdChangedEvent(uint localeId) :
            base(SystemEventType.InputLanguage)
        {
            LID = localeId;
        }
    }
}
