namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class HttpVersion
{
    /// <summary>
    /// This has to match the v1.8 segment in HttpUtils.GetServerAddress.
    /// </summary>
    public string Version = "v1.8";
}
