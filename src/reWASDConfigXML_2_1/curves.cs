/*
 * Horizontal and vertical curve points, each list written inside its own wrapper element.
 */
namespace reWASDConfigXML_2_1
{
    public class curves
    {
        public List<point> horizontal = new List<point>();

        public List<point> vertical = new List<point>();
    }
}
