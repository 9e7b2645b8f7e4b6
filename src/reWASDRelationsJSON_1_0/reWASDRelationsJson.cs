using Newtonsoft.Json;

namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// The root of a JSON 1.0 relations file: the external adapters, each with an id, and the
    /// relations, which name their adapter by that id.
    /// </summary>
    public class reWASDRelationsJson
    {
        public double SchemaVersion { get; set; }

        public string AppVersion { get; set; }

        public List<ExternalAdapter> ExternalAdapters { get; set; }

        public List<Relation> Relations { get; set; }

        public static reWASDRelationsJson FromJson(string json)
        {
            return JsonConvert.DeserializeObject<reWASDRelationsJson>(json, Serialize.Settings);
        }
    }
}
