/*
 * A gamepad step in a macro: Id and ButtonId are always present, while value, absolute,
 * compensation, action and description are omitted when null.
 */
namespace reWASDConfigJSON_3_0
{
    public class Gamepad
    {
        public long Id { get; set; }

        public long ButtonId { get; set; }

        public long? Value { get; set; }

        public bool? Absolute { get; set; }

        public bool? Compensation { get; set; }

        public Action? Action { get; set; }

        public string Description { get; set; }
    }
}
