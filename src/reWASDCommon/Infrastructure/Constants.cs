using System;
using System.IO;

namespace reWASDCommon.Infrastructure
{
    /// <summary>
    /// Folders of the program and the timings that the config compiler builds into the driver
    /// profile. The timings are the defaults of the host's settings; the host may change them
    /// before it compiles.
    /// </summary>
    public static class Constants
    {
        public static readonly string PROGRAMM_DATA_DIRECTORY_PATH = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JalraLia", "reWASD");

        public static readonly string COMMON_DOCUMENTS_DIRECTORY_PATH = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "reWASD");

        /// <summary>
        /// Configs get a radial-menu layer when they carry a radial menu.
        /// </summary>
        public const bool CreateRadialMenuShift = true;

        /// <summary>
        /// Longest press, in ms, that still counts as a single press.
        /// </summary>
        public static int SingleWaitTimeInMs { get; set; } = 150;

        /// <summary>
        /// Time, in ms from the first press, within which a second press makes a double press.
        /// </summary>
        public static int DoubleWaitTimeInMs { get; set; } = 300;

        /// <summary>
        /// Hold time, in ms, after which a press counts as long.
        /// </summary>
        public static int LongWaitTimeInMs { get; set; } = 300;

        /// <summary>
        /// Time, in ms, that the keys of a shortcut (a mask) are held when it is emulated.
        /// </summary>
        public static int ShortcutPressTimeInMs { get; set; } = 100;

        /// <summary>
        /// Time, in ms, that a slot hotkey must be held to switch slots.
        /// </summary>
        public static int SlotHotkeyPressTimeInMs { get; set; } = 500;
    }
}
