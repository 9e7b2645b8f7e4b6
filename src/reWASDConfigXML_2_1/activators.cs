/*
 * Holds one optional activator for each trigger kind. Null ones are left out, and @long and
 * @double are written as long and double elements.
 */
namespace reWASDConfigXML_2_1
{
    public class activators
    {
        public activatorSingle single;

        public activatorLong @long;

        public activatorDouble @double;

        public activatorTriple triple;

        public activatorStart start;

        public activatorRelease release;
    }
}
