/*
 * Parameters for an overlay circle preview: the circle size, flags for showing mappings and
 * descriptions, the monitor width and height, and a DTOverlay.AlignType alignment.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class OverlayCirclePreviewInfo
    {
        public int Size { get; set; }
        public bool IsShowOverlayMappings { get; set; }
        public bool IsShowOverlayDescriptions { get; set; }
        public int MonitorWidth { get; set; }
        public int MonitorHeight { get; set; }
        public DTOverlay.AlignType OverlayAlign { get; set; }
    }
}
