/*
 * A keyboard step in a macro: a button, an optional action and a description.
 */
namespace reWASDConfigJSON_3_0
{
    public class MacroKeyboard
    {
        public long ButtonId { get; set; }

        public Action? Action { get; set; }

        public string Description { get; set; }
    }
}
