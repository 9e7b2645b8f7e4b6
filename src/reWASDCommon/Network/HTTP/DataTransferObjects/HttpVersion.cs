namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class HttpVersion
{
    /// <summary>
    /// The same value as the version segment in HttpUtils.GetServerAddress.
    /// </summary>
    public string Version = HttpConstants.VERSION;
}
