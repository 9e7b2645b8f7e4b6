namespace BelsaZo
{
    /// <summary>
    /// Macro variable numbers the compiler names. The code gives none of the numbers, so they follow
    /// on in this order from 1; 0 stays the "no variable" answer of the lookups that return them.
    /// </summary>
    public enum REWASD_MACRO_VAR
    {
        rma_v_virtual_stick_left_x_gr = 1,
        rma_v_virtual_stick_left_y_gr,
        rma_v_virtual_stick_right_x_gr,
        rma_v_virtual_stick_right_y_gr,
        rma_v_virtual_trigger_left_gr,
        rma_v_virtual_trigger_right_gr,
        rma_v_virtual_stick_left_x_r,
        rma_v_virtual_stick_left_y_r,
        rma_v_virtual_stick_right_x_r,
        rma_v_virtual_stick_right_y_r,
        rma_v_virtual_trigger_left_r,
        rma_v_virtual_trigger_right_r,
        rma_v_virtual_stick_left_x_gyro_gr,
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
