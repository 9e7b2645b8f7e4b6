/*
 * A shift: its Id, type, description, the buttons in Set, and the mask ids listed in
 * UnheritableMasks.
 */
namespace reWASDConfigJSON_3_0
{
    public class ShiftShift
    {
        public long Id { get; set; }

        public ShiftTypeJson Type { get; set; }

        public string Description { get; set; }

        public List<Set> Set { get; set; }

        public List<long> UnheritableMasks { get; set; }
    }
}
