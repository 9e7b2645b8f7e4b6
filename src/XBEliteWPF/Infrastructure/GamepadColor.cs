/*
 * Defines a fixed palette of sixteen gamepad colors. Each member carries a display description, a
 * hex color string in #RRGGBB form through Value, and a numeric id through LocalizedDescription,
 * all read through the attribute types imported here.
 */
using System.ComponentModel;
using JalraLia.NET.Common.Utils.Attributes;
using JalraLia.NET.Common.Utils.ExtensionMethods;

namespace XBEliteWPF.Infrastructure;

/// <summary>
/// The numeric values run 0 through 15 without gaps, but the member names do not follow them, so
/// sorting by name gives a different order than sorting by value.
/// </summary>
public enum GamepadColor
{
    [Description("Remapped")]
    [Value("#FFE795")]
    [LocalizedDescription(11755)]
    Color1 =  0,

    [Description("Pikachu")]
    [Value("#FFE058")]
    [LocalizedDescription(11756)]
    Color2 =  1,

    [Description("Leeloo Dallas")]
    [Value("#FF9956")]
    [LocalizedDescription(11757)]
    Color3 =  2,

    [Description("Mr Hankey")]
    [Value("#BE7C4E")]
    [LocalizedDescription(11758)]
    Color4 =  3,

    [Description("Shiraz")]
    [Value("#AC0046")]
    [LocalizedDescription(11759)]
    Color5 =  4,

    [Description("Angry Birds")]
    [Value("#EF5765")]
    [LocalizedDescription(11760)]
    Color6 =  5,

    [Description("Cat Toe Bean")]
    [Value("#FF91BB")]
    [LocalizedDescription(11761)]
    Color7 =  6,

    [Description("Turanga Leela")]
    [Value("#B788EC")]
    [LocalizedDescription(11762)]
    Color8 =  7,

    [Description("Smurf")]
    [Value("#41A4DA")]
    [LocalizedDescription(11763)]
    Color9 =  8,

    [Description("Avatar")]
    [Value("#6FDCFE")]
    [LocalizedDescription(11764)]
    Color10 =  9,

    [Description("Shrek")]
    [Value("#A6B200")]
    [LocalizedDescription(11765)]
    Color11 =  10,

    /// <summary>
    /// Color15 sits between Color11 and Color12 with value 11, and its LocalizedDescription id
    /// breaks the sequence its neighbours follow. Renumbering members changes which member a given
    /// integer maps to.
    /// </summary>
    [Description("Dark Field")]
    [Value("#007508")]
    [LocalizedDescription(11775)]
    Color15 =  11,

    [Description("Bugs Bunny")]
    [Value("#C8C8C8")]
    [LocalizedDescription(11766)]
    Color12 =  12,

    [Description("Darth Vader")]
    [Value("#000000")]
    [LocalizedDescription(11767)]
    Color13 =  13,

    [Description("Haters' Tears")]
    [Value("#FFFFFF")]
    [LocalizedDescription(11768)]
    Color14 =  14,

    /// <summary>
    /// MyChoise has the same Value string as Color14, so a lookup by Value string alone would match
    /// both members.
    /// </summary>
    [Description("My choice")]
    [Value("#FFFFFF")]
    [LocalizedDescription(12458)]
    MyChoise =  15
}
