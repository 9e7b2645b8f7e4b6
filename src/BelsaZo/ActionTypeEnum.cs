namespace BelsaZo
{
    /// <summary>
    /// Actions of the analog-control loops: the pause that closes a pass ({0x14, 4, 0} elsewhere) and
    /// the relative jump back ({0x06, low, high}).
    /// </summary>
    public enum ActionTypeEnum
    {
        JUMP = 0x06,
        ANALOG_CONTROL = 0x14,
    }
}
