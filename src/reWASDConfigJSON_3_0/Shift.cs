using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// One item of the shifts list; it stands in the JSON as its ShiftShift object.
    /// </summary>
    [JsonConverter(typeof(UnionConverter))]
    public class Shift
    {
        public ShiftShift ShiftShift { get; set; }

        public static implicit operator Shift(ShiftShift shiftShift)
        {
            return new Shift { ShiftShift = shiftShift };
        }
    }
}
