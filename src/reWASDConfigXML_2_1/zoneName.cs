/*
 * The low, med and high zones, serialized by member name.
 */
namespace reWASDConfigXML_2_1
{
    public enum zoneName
    {
        low,
        med,
        high,
    }
}
