/*
 * Event tagged GameRenamed that wraps a RenameGameParams object, serialized as a nested JSON
 * object under the Parameters key.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class GameRenamedEvent : BaseEvent
{
    public RenameGameParams Parameters { get; set; }

    public GameRenamedEvent(RenameGameParams parameters) : base(EventType.GameRenamed)
    {
        Parameters = parameters;
    }

    #region TEST_INSTANCE

    /// <summary>
    /// Sample uses a default RenameGameParams.
    /// </summary>
    internal static BaseEvent GetTestInstance()
    {
        return new GameRenamedEvent(new RenameGameParams());
    }

    #endregion
}
