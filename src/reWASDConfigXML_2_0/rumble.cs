using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Holds a duration valueNode and repeated amplitude elements, each with a rumbleAmplitudeName
    /// and a string value.
    /// </summary>
    public class rumble
    {
        public valueNode duration = new valueNode();

        [XmlElement]
        public List<rumbleAmplitude> amplitude = new List<rumbleAmplitude>();
    }
}
