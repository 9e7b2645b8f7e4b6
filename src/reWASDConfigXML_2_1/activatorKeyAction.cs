/*
 * How a key step acts, serialized as the member's name.
 */
namespace reWASDConfigXML_2_1
{
    public enum activatorKeyAction
    {
        down,
        up,
        single_down,
    }
}
