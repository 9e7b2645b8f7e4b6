namespace BelsaZo
{
    /// <summary>
    /// Macro variable numbers the compiler names. The compiler gives the relative axes by number
    /// (MacroCompiler.VirtualStickRelative.cs: global 17-22 and local 105-130, the resets and temp/restore/overflow
    /// variables beside them); the rest follow in this order from 37, above the global variables
    /// it uses by number (1-36). 0 stays the "no variable" answer of the lookups that return them.
    /// </summary>
    public enum REWASD_MACRO_VAR
    {
        rma_v_virtual_stick_left_x_gr = 17,
        rma_v_virtual_stick_left_y_gr,
        rma_v_virtual_stick_right_x_gr,
        rma_v_virtual_stick_right_y_gr,
        rma_v_virtual_trigger_left_gr,
        rma_v_virtual_trigger_right_gr,
        rma_v_virtual_stick_left_x_r = 105,
        rma_v_virtual_stick_left_y_r = 110,
        rma_v_virtual_stick_right_x_r = 115,
        rma_v_virtual_stick_right_y_r = 120,
        rma_v_virtual_trigger_left_r = 125,
        rma_v_virtual_trigger_right_r = 130,
        rma_v_virtual_stick_left_x_gyro_gr = 37,
        rma_v_virtual_stick_left_y_gyro_gr,
        rma_v_virtual_stick_right_x_gyro_gr,
        rma_v_virtual_stick_right_y_gyro_gr,
        rma_v_virtual_trigger_left_gyro_gr,
        rma_v_virtual_trigger_right_gyro_gr,
        rma_v_virtual_stick_left_x_locked,
        rma_v_virtual_stick_left_y_locked,
        rma_v_virtual_stick_right_x_locked,
        rma_v_virtual_stick_right_y_locked,
        rma_v_virtual_trigger_left_locked,
        rma_v_virtual_trigger_right_locked,
        rma_v_virtual_stick_left_x_locked_r,
        rma_v_virtual_stick_left_y_locked_r,
        rma_v_virtual_stick_right_x_locked_r,
        rma_v_virtual_stick_right_y_locked_r,
        rma_v_virtual_trigger_left_locked_r,
        rma_v_virtual_trigger_right_locked_r,
        rma_v_virtual_stick_left_temp_gr,
        rma_v_virtual_stick_right_temp_gr,
        rma_v_virtual_stick_additional_temp_gr,
        rma_v_virtual_touchpad_1_temp_gr,
        rma_v_virtual_touchpad_2_temp_gr,
        rma_v_touchpad_one_x_gr,
        rma_v_touchpad_one_y_gr,
        rma_v_touchpad_two_x_gr,
        rma_v_touchpad_two_y_gr,
        rma_v_touchpad_step_counter_gr,
    }
}
