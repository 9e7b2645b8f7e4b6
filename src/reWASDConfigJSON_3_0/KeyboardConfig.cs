/*
 * Key repeat settings: an optional repeat mode and repeat value.
 */
namespace reWASDConfigJSON_3_0
{
    public class KeyboardConfig
    {
        public RepeatMode? RepeatMode { get; set; }

        public long? RepeatValue { get; set; }
    }
}
