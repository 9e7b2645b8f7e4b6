namespace reWASDCommon.Infrastructure.Enums;

/// <summary>
/// AnyLayer is the 202 (0xCA) that the other macro entries pass in the same argument.
/// </summary>
public enum Layer
{
    AnyLayer = 202,
}
