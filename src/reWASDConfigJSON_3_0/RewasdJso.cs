/*
 * One macro step. Each field is a different kind of step, and fields that are null are left out of
 * written JSON.
 */
namespace reWASDConfigJSON_3_0
{
    public class RewasdJso
    {
        public Gamepad Gamepad { get; set; }

        public MacroKeyboard Keyboard { get; set; }

        public MacroMouse Mouse { get; set; }

        public Pause Pause { get; set; }

        public Break Break { get; set; }

        public Rumble Rumble { get; set; }

        public UserCommand UserCommand { get; set; }
    }
}
