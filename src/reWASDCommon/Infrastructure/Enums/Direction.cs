/*
 * Four cardinal directions, two lean sides, and All.
 */
namespace reWASDCommon.Infrastructure.Enums;

public enum Direction
{
    Up,
    Down,
    Left,
    Right,
    LeanLeft,
    LeanRight,
    All,
}
