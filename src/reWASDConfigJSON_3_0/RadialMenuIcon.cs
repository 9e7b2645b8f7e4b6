/*
 * An icon: its type, a resource string and a description.
 */
namespace reWASDConfigJSON_3_0
{
    public class RadialMenuIcon
    {
        public IconTypeJson IconTypeJson { get; set; }

        public string Resource { get; set; }

        public string Description { get; set; }
    }
}
