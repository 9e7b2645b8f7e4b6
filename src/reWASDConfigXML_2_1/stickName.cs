/*
 * Left or right stick, serialized as that text.
 */
namespace reWASDConfigXML_2_1
{
    public enum stickName
    {
        left,
        right,
    }
}
