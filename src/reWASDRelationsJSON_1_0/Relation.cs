namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// The adapter, target console and authorization that a config of an app uses with the given
    /// controllers.
    /// </summary>
    public class Relation
    {
        public string ControllerId { get; set; }

        public string ControllerDescription { get; set; }

        public string AppName { get; set; }

        public string ConfigName { get; set; }

        public long ExternalAdapterId { get; set; }

        public string ExternalAdapterDescription { get; set; }

        public ExternalTarget ExternalTarget { get; set; }

        public Authorization Authorization { get; set; }
    }
}
