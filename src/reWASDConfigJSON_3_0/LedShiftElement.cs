/*
 * LED settings for one shift, identified by its ShiftId.
 */
namespace reWASDConfigJSON_3_0
{
    public class LedShiftElement : LedDefaultClass
    {
        public long ShiftId { get; set; }
    }
}
