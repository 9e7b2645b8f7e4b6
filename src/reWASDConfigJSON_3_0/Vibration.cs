/*
 * Groups two VibrationSetting entries, one as Motor and one as Trigger.
 */
namespace reWASDConfigJSON_3_0
{
    public class Vibration
    {
        public VibrationSetting Motor { get; set; }

        public VibrationSetting Trigger { get; set; }
    }
}
