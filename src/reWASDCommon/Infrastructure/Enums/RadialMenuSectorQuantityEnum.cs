namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Sector counts of the radial menu: each main sector owns a block of 8 virtual analog buttons for
/// its submenu (MacroCompiler.RadialMenu.cs).
/// </summary>
public enum RadialMenuSectorQuantityEnum
{
    MAIN_MENU_SECTORS_QUANTITY = 8,
    SUB_MENU_SECTORS_QUANTITY = 8,
}
