/*
 * Pairs an offset with a maximum value and a description, so the constructor fills all three
 * fields in one call.
 */
namespace XBEliteWPF.Infrastructure;

public struct THRESHOLD_DESCRIPTION
{
    public uint Offset;
    public ushort MaxValue;
    public string Description;

    public THRESHOLD_DESCRIPTION(uint offset, ushort maxValue, string description)
    {
        Offset = offset;
        MaxValue = maxValue;
        Description = description;
    }
}
