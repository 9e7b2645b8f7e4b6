namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Named string ids for DTLocalization.GetString and LocalizedDescription. Gamepad, Keyboard
    /// and Mouse share the ids of the ControllerFamily texts.
    /// </summary>
    public static class Strings
    {
        public const int Gamepad = 11322;
        public const int Keyboard = 11323;
        public const int Mouse = 11324;
        public const int Slot1_String = 13001;
        public const int Slot2_String = 13002;
        public const int Slot3_String = 13003;
        public const int Slot4_String = 13004;
        public const int StickInterpretation_Absolute = 13005;
        public const int StickInterpretation_Relative = 13006;
    }
}
