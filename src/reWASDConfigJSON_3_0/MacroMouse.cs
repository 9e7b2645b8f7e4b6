/*
 * A mouse step in a macro. Every field is nullable, so unset ones are omitted when written.
 */
namespace reWASDConfigJSON_3_0
{
    public class MacroMouse
    {
        public long? ButtonId { get; set; }

        public Action? Action { get; set; }

        public Direction? Direction { get; set; }

        public Direction? Wheel { get; set; }

        public bool? Flick { get; set; }
    }
}
