/*
 * Builds a PadMeta from a pad number, a service profile id and a pad id array, starting its packet
 * counter and microsecond total at zero and leaving InputReport null.
 */
namespace reWASDCommon.Infrastructure.UDP
{
    public static class PadData
    {
        /// <summary>
        /// Initialize interopreted structure representing pad metadata.
        /// </summary>
        public static PadMeta InitializeNewPadMeta(byte padNum, ushort serviceProfileId, ulong[] padIds)
        {
            PadMeta padMeta = new()
            {
                PadNum = padNum,
                ServiceProfileId = serviceProfileId,
                PadIds = padIds,
                PacketCounter = 0,
                totalMicroSec = 0
            };

            return padMeta;
        }
    }
}
