using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// One amplitude entry: a rumbleAmplitudeName attribute and an unparsed string value.
    /// </summary>
    public class rumbleAmplitude
    {
        [XmlAttribute]
        public rumbleAmplitudeName name;

        [XmlAttribute]
        public string value;
    }
}
