/*
 * Identifies a profile by its game name and profile name, read-only.
 */
namespace reWASDCommon.Network.HTTP.Interfaces;

public interface IGamepadProfile
{
    string GameName { get; }
    string ProfileName { get; }
}
