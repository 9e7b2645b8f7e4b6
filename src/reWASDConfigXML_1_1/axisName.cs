/*
 * Axis names, which XmlSerializer writes as the text x or y.
 */
namespace reWASDConfigXML_1_1
{
    public enum axisName
    {
        x,
        y,
    }
}
