/*
 * Preview reply: the raw bytes of the preview window plus an error text.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class OverlayCirclePreviewResult
    {
        public byte[] PreviewWindow { get; set; }
        public string ErrorText { get; set; }
    }
}
