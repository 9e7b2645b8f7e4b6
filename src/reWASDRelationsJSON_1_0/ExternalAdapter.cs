/*
 * One external adapter entry of a relations file. A relation points to it when its
 * ExternalAdapterId equals Id, and nullable fields can stay unset.
 */
namespace reWASDRelationsJSON_1_0
{
    public class ExternalAdapter
    {
        public long Id { get; set; }

        public ExternalAdapterName Name { get; set; }

        public string Alias { get; set; }

        public string SerialPort { get; set; }

        public long? BaudRate { get; set; }

        public string HardwareDongleBluetoothMacAddress { get; set; }

        public bool? hardwareDongleLedPresent { get; set; }
    }
}
