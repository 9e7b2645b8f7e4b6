using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Pairs an axisName attribute, x or y, with a mapping.
    /// </summary>
    public class stickAxis
    {
        [XmlAttribute]
        public axisName name;

        public mapping mapping = new mapping();
    }
}
