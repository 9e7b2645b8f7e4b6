/*
 * Categories for radial menu icons, each with an English Description and written to JSON by name.
 * Values run from All at 0 to Building at 17.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums;

[JsonConverter(typeof(StringEnumConverter))]
public enum RadialMenuIconCategory
{
    [Description("All")]
    [LocalizedDescription(12706)] All,
    [Description("Empty")]
    [LocalizedDescription(12758)] Empty,
    /// <summary>
    /// From Design through Streaming the members carry only a Description. All, Empty and the last
    /// five members also have a LocalizedDescription.
    /// </summary>
    [Description("Design")]
    Design,
    [Description("Gaming")]
    Gaming,
    [Description("RPG")]
    RPG,
    [Description("Action")]
    Action,
    [Description("Adventures and Puzzle")]
    AdventuresAndPuzzle,
    [Description("Competitive And Sports")]
    CompetitiveAndSports,
    [Description("Simulation And Strategy")]
    SimulationAndStrategy,
    [Description("Numbers")]
    Numbers,
    [Description("Letters")]
    Letters,
    [Description("General")]
    General,
    [Description("Streaming")]
    Streaming,
    [Description("VideoEditor")]
    [LocalizedDescription(12617)] VideoEditor,
    [Description("Arsenal")]
    [LocalizedDescription(12614)] Arsenal,
    [Description("Magic")]
    [LocalizedDescription(12615)] Magic,
    [Description("Medicine")]
    [LocalizedDescription(12616)] Medicine,
    [Description("Building")]
    [LocalizedDescription(12618)] Building
}
