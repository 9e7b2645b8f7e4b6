/*
 * Two point lists, each written inside a wrapper element named horizontal or vertical.
 */
namespace reWASDConfigXML_1_1
{
    public class curves
    {
        public List<point> horizontal = new List<point>();

        public List<point> vertical = new List<point>();
    }
}
