/*
 * The four stick directions, serialized by member name.
 */
namespace reWASDConfigXML_2_1
{
    public enum directionName
    {
        up,
        down,
        left,
        right,
    }
}
