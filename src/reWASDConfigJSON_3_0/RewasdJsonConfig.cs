/*
 * Config-wide data: names, author, comment, description, a list of process names, an optional
 * MinTimeUnit, and LED settings.
 */
namespace reWASDConfigJSON_3_0
{
    public class RewasdJsonConfig
    {
        public string AppName { get; set; }

        public string Author { get; set; }

        public string Comment { get; set; }

        public string Description { get; set; }

        public List<string> ProcessNames { get; set; }

        public long? MinTimeUnit { get; set; }

        public LedClass Led { get; set; }
    }
}
