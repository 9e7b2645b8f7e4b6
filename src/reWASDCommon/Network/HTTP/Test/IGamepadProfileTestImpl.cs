/*
 * Stub IGamepadProfile whose game and profile names are always the same literal strings.
 */
namespace reWASDCommon.Network.HTTP.Test;

using Interfaces;

internal class IGamepadProfileTestImpl : IGamepadProfile
{
    public string GameName => "gameName";
    public string ProfileName => "profileName";
}
