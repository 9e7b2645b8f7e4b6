/*
 * Outcome codes for a configuration import; Ok is 0, so it is also the default value.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

public enum ImportConfigStatus
{
    Ok,
    PathToLong,
    ConfigAlreadyExist,
    Failed
}
