/*
 * The two motors and two triggers that an amplitude can target.
 */
namespace reWASDConfigXML_2_1
{
    public enum rumbleAmplitudeName
    {
        motor_left,
        motor_right,
        trigger_left,
        trigger_right,
    }
}
