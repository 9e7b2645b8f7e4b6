/*
 * Request data for creating a game: its name, image path and application names, and whether to
 * create a default profile named DefaultProfileName.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class NewGameParams
    {
        public string Name { get; set; }
        public string ImageSourcePath { get; set; }
        public ICollection<string> ApplicationNames { get; set; }
        public bool CreateDefaultProfile { get; set; }
        public string DefaultProfileName { get; set; }
    }
}
