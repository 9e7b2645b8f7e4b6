namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// The controller whose authentication the console gets: its id and controller type.
    /// </summary>
    public class Authorization
    {
        public string Id { get; set; }

        public long? Type { get; set; }

        public string Description { get; set; }
    }
}
