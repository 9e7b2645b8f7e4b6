/*
 * Root of the config XML: version, app version, config, common layer and shift list, read and
 * written by XmlSerializer with rewasd as the root element. LoadFromFile and Deserialize let read
 * and XML errors throw to the caller, while SaveToFile returns any error through its out
 * parameter.
 */
using System.IO;
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class rewasd
    {
        public decimal version;

        public string app_version;

        public config config = new config();

        public common common = new common();

        public List<shift> shifts = new List<shift>();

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

        /// <summary>
        /// File.Create replaces any existing file. exception stays null only when the whole write
        /// finished.
        /// </summary>
        public void SaveToFile(string fileName, out Exception exception)
        {
            exception = null;
            try
            {
                using (var stream = File.Create(fileName))
                {
                    new XmlSerializer(typeof(rewasd)).Serialize(stream, this);
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        }
    }
}
