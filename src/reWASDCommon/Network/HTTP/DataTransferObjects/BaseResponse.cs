/*
 * Wraps a single success flag as a JSON response body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class BaseResponse
{
    public bool Result { get; set; }

    #region Cached statics

    /// <summary>
    /// Preset responses held in static fields, so every caller that returns one gets the same
    /// shared instance.
    /// </summary>
    public static BaseResponse True = new BaseResponse { Result = true };
    public static BaseResponse False = new BaseResponse { Result = false };

    #endregion
}
