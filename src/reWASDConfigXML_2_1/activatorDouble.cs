using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    /// <summary>
    /// Adds its own mode string attribute to the shared activator fields.
    /// </summary>
    public class activatorDouble : activator
    {
        [XmlAttribute]
        public string mode;
    }
}
