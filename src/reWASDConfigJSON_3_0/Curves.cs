/*
 * Holds the horizontal and vertical point lists of a curve.
 */
namespace reWASDConfigJSON_3_0
{
    public class Curves
    {
        public Points Points { get; set; }
    }
}
