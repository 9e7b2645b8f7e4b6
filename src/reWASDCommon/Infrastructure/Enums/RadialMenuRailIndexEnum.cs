namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// Sector index of a radial menu rail; NONE_PRESSED marks a sector without a submenu index.
/// </summary>
public enum RadialMenuRailIndexEnum
{
    NONE_PRESSED = -1,
}
