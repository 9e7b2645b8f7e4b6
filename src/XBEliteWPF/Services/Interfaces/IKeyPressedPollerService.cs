/*
 * Manages subscribed input listeners and starts or stops polling, either limited to the current
 * app or across all gamepads.
 */
using XBEliteWPF.Infrastructure;

namespace XBEliteWPF.Services.Interfaces;

public interface IKeyPressedPollerService
{
    bool IsPollingAllowedViaSettings { get; set; }

    /// <summary>
    /// Subscribe is non-exclusive by default, and StartPolling defaults to onlyInCurrentApp = true.
    /// </summary>
    void Subscribe(IKeyPressedEventHandler listener, bool exclusive = false);

    void Unsubscribe(IKeyPressedEventHandler listener);

    void StartPolling(bool onlyInCurrentApp = true);

    void StopPolling();

    void StartAllGamepadsPolling();

    void StopAllGamepadsPolling();

    bool SuspendPollingUntilStarted();
}
