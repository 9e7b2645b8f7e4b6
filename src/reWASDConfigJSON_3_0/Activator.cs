/*
 * Pairs an activator type with an optional mode and its parameters.
 */
namespace reWASDConfigJSON_3_0
{
    public class Activator
    {
        public ActivatorType Type { get; set; }

        public Mode? Mode { get; set; }

        public ActivatorParams Params { get; set; }
    }
}
