using Newtonsoft.Json;

namespace reWASDConfigJSON_3_0
{
    /// <summary>
    /// One item of the masks list; it stands in the JSON as its MaskMask object.
    /// </summary>
    [JsonConverter(typeof(UnionConverter))]
    public class Mask
    {
        public MaskMask MaskMask { get; set; }

        public static implicit operator Mask(MaskMask maskMask)
        {
            return new Mask { MaskMask = maskMask };
        }
    }
}
