/*
 * Peripheral kinds as distinct powers of two, with Invalid as 0.
 */
namespace reWASDCommon.Infrastructure.Enums;

public enum PeripheralFlag
{
    Invalid = 0,
    Keyboard = 1,
    Mouse = 2,
    Consumer = 4,
    System = 8
}
