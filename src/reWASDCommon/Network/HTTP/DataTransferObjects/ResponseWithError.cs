/*
 * A reply with a success flag and optional error text.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class ResponseWithError
    {
        public bool Result { get; set; }
        public string ErrorText { get; set; }

        /// <summary>
        /// True and False are ready-made replies with no error text, and the same instance is
        /// shared by every caller.
        /// </summary>
        public static ResponseWithError True = new ResponseWithError() { Result = true };
        public static ResponseWithError False = new ResponseWithError() { Result = false };
    }
}
