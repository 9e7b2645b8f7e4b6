/*
 * Holds shared LED color constants: a default duration, colors and color modes for the
 * device-connected, battery-low and battery-critical states, and four preset palettes. Every
 * member is static. The Color values are structs and are read out as copies, but each palette is a
 * single shared collection whose contents any caller can change for all other users.
 */
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace reWASDCommon.Infrastructure.LED
{
    public class LedConstants
    {
        /// <summary>
        /// A const is compiled into each caller as its literal value, so code built against an
        /// older value keeps that value until it is rebuilt; no unit is stated here.
        /// </summary>
        public const int ColorDefaultDuration = 5000;

        /// <summary>
        /// Alpha 128 of 255 makes this color about half opaque, and alpha 155 on the next line
        /// about 61 percent; FromRgb and six-digit hex strings elsewhere in the file give full
        /// alpha 255.
        /// </summary>
        public static readonly Color ColorDeviceConnected = Color.FromArgb(128, 0, 0, 255); //blue
        public static readonly Color MonochromeColorDeviceConnected = Color.FromArgb(155, 255, 255, 255); //white
        public static readonly Color ColorBatteryLow = Colors.Red;
        /// <summary>
        /// Each battery color is paired with the mode in the field after it, and both battery
        /// states use Stroboscope.
        /// </summary>
        public static readonly LEDColorMode ColorModeBatteryLow = LEDColorMode.Stroboscope;
        public static readonly Color ColorBatteryCritical = Colors.White;
        public static readonly LEDColorMode ColorModeBatteryCritical = LEDColorMode.Stroboscope;

        /// <summary>
        /// Sixteen entries: the first nine differ, and entries 10 to 16 repeat entries 2 to 8 in
        /// order. IndexOf on a repeated color therefore returns the earlier position, e.g. 1 for
        /// FromRgb(240, 100, 20), not 9. As an ObservableCollection it raises CollectionChanged
        /// when edited, and readonly fixes only the reference.
        /// </summary>
        public static readonly ObservableCollection<Color> ColorCollection = new ObservableCollection<Color>
        {
            Color.FromRgb(230, 200, 30),
            Color.FromRgb(240, 100, 20),
            Color.FromRgb(110, 255, 40),
            Color.FromRgb(100, 200, 200),
            Color.FromRgb(255, 130, 210),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
            (Color) ColorConverter.ConvertFromString("#FFF6D0"),
            Color.FromRgb(240, 100, 20),
            Color.FromRgb(110, 255, 40),
            Color.FromRgb(100, 200, 200),
            Color.FromRgb(255, 130, 210),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
        };

        /// <summary>
        /// Same sixteen-entry layout as ColorCollection, with the same four hex colors in positions
        /// 6 to 9; as a plain List it raises no change notifications.
        /// </summary>
        public static readonly List<Color> EliteColorCollection = new List<Color>
        {
            Color.FromRgb(200, 255, 100),
            Color.FromRgb(255, 200, 100),
            Color.FromRgb(120, 255, 100),
            Color.FromRgb(80, 200, 255),
            Color.FromRgb(100, 100, 255),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
            (Color) ColorConverter.ConvertFromString("#FFF6D0"),
            Color.FromRgb(255, 200, 100),
            Color.FromRgb(120, 255, 100),
            Color.FromRgb(80, 200, 255),
            Color.FromRgb(100, 100, 255),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
        };

        /// <summary>
        /// Same layout again, with entries 10 to 16 repeating entries 2 to 8. ConvertFromString
        /// returns object, so each hex entry is cast, and a malformed string would throw while the
        /// class initializes.
        /// </summary>
        public static readonly List<Color> FlydigiColorCollection = new List<Color>
        {
            Color.FromRgb(255, 150, 55),
            Color.FromRgb(255, 80, 30),
            Color.FromRgb(210, 255, 40),
            Color.FromRgb(100, 100, 100),
            Color.FromRgb(230, 110, 230),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
            (Color) ColorConverter.ConvertFromString("#FFF6D0"),
            Color.FromRgb(255, 80, 30),
            Color.FromRgb(210, 255, 40),
            Color.FromRgb(100, 100, 100),
            Color.FromRgb(230, 110, 230),
            (Color) ColorConverter.ConvertFromString("#FF9494"),
            (Color) ColorConverter.ConvertFromString("#E8B569"),
            (Color) ColorConverter.ConvertFromString("#EEFA99"),
        };

        /// <summary>
        /// Eighteen distinct hex colors with no repeated entries, unlike the three sixteen-entry
        /// palettes.
        /// </summary>
        public static readonly ObservableCollection<Color> SectorsColorCollection = new ObservableCollection<Color>
        {
            (Color) ColorConverter.ConvertFromString("#FFBE0B"),
            (Color) ColorConverter.ConvertFromString("#FB5607"),
            (Color) ColorConverter.ConvertFromString("#FF006E"),
            (Color) ColorConverter.ConvertFromString("#8338EC"),
            (Color) ColorConverter.ConvertFromString("#05D2FF"),
            (Color) ColorConverter.ConvertFromString("#294FFF"),
            (Color) ColorConverter.ConvertFromString("#17FFE0"),
            (Color) ColorConverter.ConvertFromString("#FF1E1E"),
            (Color) ColorConverter.ConvertFromString("#FFE575"),
            (Color) ColorConverter.ConvertFromString("#FF6CCA"),
            (Color) ColorConverter.ConvertFromString("#007965"),
            (Color) ColorConverter.ConvertFromString("#D29D2B"),
            (Color) ColorConverter.ConvertFromString("#FFC79A"),
            (Color) ColorConverter.ConvertFromString("#FF7777"),
            (Color) ColorConverter.ConvertFromString("#B24200"),
            (Color) ColorConverter.ConvertFromString("#CCFF33"),
            (Color) ColorConverter.ConvertFromString("#775144"),
            (Color) ColorConverter.ConvertFromString("#5A5A5A"),
        };
    }
}
