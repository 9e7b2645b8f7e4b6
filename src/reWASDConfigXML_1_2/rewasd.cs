/*
 * Root type for this XML layout, read as the rewasd element; both loaders build a fresh
 * XmlSerializer on each call and return the parsed tree.
 */
using System.IO;
using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    public class rewasd
    {
        /// <summary>
        /// Read from element text as an xs:decimal, so a non-numeric version fails the whole load.
        /// </summary>
        public decimal version;

        public config config = new config();

        public common common = new common();

        public List<shift> shifts = new List<shift>();

        /// <summary>
        /// Opens the file read-only and disposes it even when parsing throws; malformed XML raises
        /// InvalidOperationException.
        /// </summary>
        public static rewasd LoadFromFile(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return (rewasd)new XmlSerializer(typeof(rewasd)).Deserialize(stream);
            }
        }

        public static rewasd Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (rewasd)new XmlSerializer(typeof(rewasd)).Deserialize(reader);
            }
        }
    }
}
