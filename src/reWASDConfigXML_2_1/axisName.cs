/*
 * Names the x or y stick axis, serialized as that text.
 */
namespace reWASDConfigXML_2_1
{
    public enum axisName
    {
        x,
        y,
    }
}
