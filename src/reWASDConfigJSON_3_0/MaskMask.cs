using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// A mask: the buttons (Set) or radial-menu sectors (RadialMenuSet) that must be pressed.
    /// Two masks are equal when their content is.
    /// </summary>
    public class MaskMask
    {
        public long Id { get; set; }

        public List<Set> Set { get; set; }

        public List<RadialMenuSet> RadialMenuSet { get; set; }

        public override bool Equals(object obj)
        {
            return obj is MaskMask other && JsonConvert.SerializeObject(this) == JsonConvert.SerializeObject(other);
        }

        public override int GetHashCode()
        {
            return JsonConvert.SerializeObject(this).GetHashCode();
        }
    }
}
