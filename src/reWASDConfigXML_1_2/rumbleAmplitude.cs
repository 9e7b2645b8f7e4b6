using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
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
