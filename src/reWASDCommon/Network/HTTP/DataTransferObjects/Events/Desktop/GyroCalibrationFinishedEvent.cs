/*
 * Controller event tagged GyroCalibrationFinished; the constructor takes only the controller id,
 * and the display name passed to the base is always the empty string.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class GyroCalibrationFinishedEvent : BaseControllerEvent
{
    public GyroCalibrationFinishedEvent(string controllerId) : base(controllerId, "",
        EventType.GyroCalibrationFinished)
    {
    }

    #region TEST_INSTANCE

    internal static BaseEvent GetTestInstance()
    {
        return new GyroCalibrationFinishedEvent("12345");
    }

    #endregion
}
