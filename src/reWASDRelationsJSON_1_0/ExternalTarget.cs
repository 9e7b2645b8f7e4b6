namespace reWASDRelationsJSON_1_0
{
    /// <summary>
    /// The console the adapter outputs to: its Bluetooth address as text ("AA:BB:CC:DD:EE:FF").
    /// </summary>
    public class ExternalTarget
    {
        public string Address { get; set; }

        public string Alias { get; set; }

        public long? ConsoleType { get; set; }

        public string ConsoleDescription { get; set; }
    }
}
