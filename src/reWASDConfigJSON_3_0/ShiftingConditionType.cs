namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// How a mask combines with its shift.
    /// </summary>
    public enum ShiftingConditionType
    {
        ShiftAnd,

        ShiftOr,

        ShiftNot,
    }
}
