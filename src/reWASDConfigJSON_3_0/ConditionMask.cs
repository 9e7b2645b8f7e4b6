/*
 * A mask, referred to by Id, with the activator that triggers it.
 */
namespace reWASDConfigJSON_3_0
{
    public class ConditionMask
    {
        public long Id { get; set; }

        public Activator Activator { get; set; }
    }
}
