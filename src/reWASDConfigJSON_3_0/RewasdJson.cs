/*
 * Holds a whole config and reads it from text. FromJson uses the same Serialize.Settings that
 * ToJson writes with, so camelCase names and camelCase enum strings round-trip, and Mask and Shift
 * items pass through UnionConverter. Unknown JSON members are ignored, and missing ones stay null
 * or zero.
 */
using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// The root of a JSON 3.0 config file.
    /// </summary>
    public class RewasdJson
    {
        public double SchemaVersion { get; set; }

        public string AppVersion { get; set; }

        public RewasdJsonConfig Config { get; set; }

        public Devices Devices { get; set; }

        public List<Shift> Shifts { get; set; }

        public List<Mask> Masks { get; set; }

        public List<Mapping> Mappings { get; set; }

        public List<UserCommandElement> UserCommands { get; set; }

        public List<RadialMenuCircleJson> RadialMenuCircles { get; set; }

        public List<RadialMenuSectorJson> RadialMenuSectors { get; set; }

        public static RewasdJson FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RewasdJson>(json, Serialize.Settings);
        }
    }
}
