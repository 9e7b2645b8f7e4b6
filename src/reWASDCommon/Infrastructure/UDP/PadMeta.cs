using Newtonsoft.Json;

namespace reWASDCommon.Infrastructure.UDP
{
    /// <summary>
    /// With opt-in serialization Json.NET writes only the members marked JsonProperty: the pad
    /// number, its service profile and its pad ids.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public struct PadMeta
    {
        private byte _padNum;

        [JsonProperty]
        public byte PadNum
        {
            // A readonly getter can be called on readonly instances without a defensive copy of
            // the struct.
            readonly get { return _padNum; }
            set { _padNum = value; }
        }

        private ushort _serviceProfileId;

        [JsonProperty]
        public ushort ServiceProfileId
        {
            readonly get { return _serviceProfileId; }
            set { _serviceProfileId = value; }
        }
        /// <summary>
        /// Copying this struct copies the array references, so copies share InputReport and PadIds.
        /// </summary>
        public byte[] InputReport;
        public uint PacketCounter;
        public ulong totalMicroSec;
        private ulong[] _padIds;

        [JsonProperty]
        public ulong[] PadIds
        {
            readonly get { return _padIds; }
            set { _padIds = value; }
        }
    }
}
