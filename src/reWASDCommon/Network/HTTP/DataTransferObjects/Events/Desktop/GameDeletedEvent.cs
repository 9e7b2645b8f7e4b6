/*
 * Event tagged GameDeleted that names the deleted game by a client id and a game name; both
 * strings are serialized as given, nulls included.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop
{
    [JsonObject(MemberSerialization.OptOut)]
    public class GameDeletedEvent : BaseEvent
    {
        public string ClientID { get; set; }
        public string GameName { get; set; }

        public GameDeletedEvent(string clientID, string gameName): base(EventType.GameDeleted)
        {
            ClientID = clientID;
            GameName = gameName;
        }

        #region TEST_INSTANCE

        /// <summary>
        /// Sample fills both fields with literal placeholder strings so that serialization can be
        /// exercised.
        /// </summary>
        internal static BaseEvent GetTestInstance()
        {
            return new GameDeletedEvent("clientId", "gameName");
        }

        #endregion
    }
}
