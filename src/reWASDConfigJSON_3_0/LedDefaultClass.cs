/*
 * LED mode, an optional loop flag, and colors as lists of numbers.
 */
namespace reWASDConfigJSON_3_0
{
    public class LedDefaultClass
    {
        public LedDefaultMode Mode { get; set; }

        public bool? Loop { get; set; }

        public List<List<long>> Colors { get; set; }
    }
}
