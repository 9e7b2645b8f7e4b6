/*
 * Wraps one RemapState value as a JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

[JsonObject(MemberSerialization.OptOut)]
public class GamepadRemapState
{
    public RemapState RemapState { get; set; }

    /// <summary>
    /// This is the only constructor, so Json.NET fills the state parameter from the RemapState
    /// property.
    /// </summary>
    public GamepadRemapState(RemapState state)
    {
        RemapState = state;
    }
}
