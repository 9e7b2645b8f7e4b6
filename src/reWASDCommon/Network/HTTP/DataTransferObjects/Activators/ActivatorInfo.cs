/*
 * Holds one activator's type, name and description as a JSON data object; with OptOut, every
 * public property is serialized unless marked to be excluded.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Activators
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ActivatorInfo
    {
        public ActivatorType Type { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ActivatorInfo(ActivatorType type, string name, string desc)
        {
            Type = type;
            Name = name;
            Description = desc;
        }
    }
}
