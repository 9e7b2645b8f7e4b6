/*
 * Holds left and right motor settings, each a strong-intensity flag plus a byte level from 0 to
 * 255.
 */
using Newtonsoft.Json;

namespace reWASDEngine.Services.HttpServer.Data
{
	[JsonObject(MemberSerialization.OptOut)]
	public class SteamDeckMotorIntensitySettings
	{
		public bool LeftIsStrongIntensity { get; set; }
		public byte LeftIntensity { get; set; }
		public bool RightIsStrongIntensity { get; set; }
		public byte RightIntensity { get; set; }
	}
}
