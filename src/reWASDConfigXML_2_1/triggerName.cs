/*
 * Left or right trigger, serialized as that text.
 */
namespace reWASDConfigXML_2_1
{
    public enum triggerName
    {
        left,
        right,
    }
}
