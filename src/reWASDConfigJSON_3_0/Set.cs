/*
 * One button of a device, identified by DeviceId and ButtonId.
 */
namespace reWASDConfigJSON_3_0
{
    public class Set
    {
        public long DeviceId { get; set; }

        public long ButtonId { get; set; }

        public string Description { get; set; }
    }
}
