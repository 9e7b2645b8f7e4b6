namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Eight names covering both sticks and both axes, each in a plain and an invert form.
    /// </summary>
    public enum stickAxisMappingHardwareIdList
    {
        stick_left_x,
        stick_left_y,
        stick_right_x,
        stick_right_y,
        stick_left_invert_x,
        stick_left_invert_y,
        stick_right_invert_x,
        stick_right_invert_y,
    }
}
