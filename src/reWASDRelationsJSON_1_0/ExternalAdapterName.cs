/*
 * The kind of hardware an adapter entry describes, stored in its Name.
 */
namespace reWASDRelationsJSON_1_0
{
    public enum ExternalAdapterName
    {
        Bluetooth,
        Gimx,
        Esp32,
        Esp32s2,
        Esp32s3
    }
}
