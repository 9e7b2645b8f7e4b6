/*
 * Optional activator settings; unset ones are left out of written JSON.
 */
namespace reWASDConfigJSON_3_0
{
    public class ActivatorParams
    {
        public bool? expert { get; set; }

        public bool? macro { get; set; }

        public long? times { get; set; }

        public long? pause { get; set; }

        public long? delay { get; set; }
    }
}
