/*
 * Two view choices, for layers and for sides, each offering one view or All. JSON stores the
 * names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

[JsonConverter(typeof(StringEnumConverter))]
public enum LayerViews
{
    Main,
    All
}

[JsonConverter(typeof(StringEnumConverter))]
public enum SideViews
{
    Front,
    All
}
