/*
 * LED settings: one default entry plus an entry for each shift.
 */
namespace reWASDConfigJSON_3_0
{
    public class LedClass
    {
        public LedDefaultClass Default { get; set; }

        public List<LedShiftElement> Shifts { get; set; }
    }
}
