/*
 * Names the input sources that stick settings can refer to, and the two ways a stick's deflection
 * is read. Both enums are written to JSON by member name.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Stick
    {
        [Description("Left")] Left = 0,
        [Description("Right")] Right = 1,
        [Description("Mouse")] Mouse = 2,
        [Description("Gyro")] Gyro = 3,
        /// <summary>
        /// The Description text here differs from the member name: TrackPad1 displays as "Left
        /// TrackPad", while JSON still stores "TrackPad1".
        /// </summary>
        [Description("Left TrackPad")] TrackPad1 = 4,
        [Description("Right TrackPad")] TrackPad2 = 5,
        [Description("Additional")] Additional = 6,
    }

    /// <summary>
    /// Absolute and Relative each pair an English Description with a localized description key.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StickInterpretation
    {
        [Description("Absolute deflection"), LocalizedDescription(Strings.StickInterpretation_Absolute)]
        Absolute = 0,

        [Description("Relative deflection"), LocalizedDescription(Strings.StickInterpretation_Relative)]
        Relative = 1
    }
}
