/*
 * A GamepadDefault tied to one shift through ShiftId.
 */
namespace reWASDConfigJSON_3_0
{
    public class GamepadShift : GamepadDefault
    {
        public long ShiftId { get; set; }
    }
}
