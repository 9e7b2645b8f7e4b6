/*
 * Receives controller input from a poller: a full state on each poll, plus lists of the buttons
 * going down and up.
 */
using System.Collections.Generic;
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces;

public interface IKeyPressedEventHandler
{
    void OnControllerPollState(GamepadState gamepadState);
    void OnControllerKeyDown(List<GamepadButtonDescription> buttons);
    void OnControllerKeyUp(List<GamepadButtonDescription> buttons);
}
