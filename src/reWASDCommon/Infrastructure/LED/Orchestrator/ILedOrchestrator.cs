/*
 * Base contract for LED orchestrators: stopping one can also reset the LEDs.
 */
namespace reWASDCommon.Infrastructure.LED.Orchestrator;

public interface ILedOrchestrator
{
    void Stop(bool resetLeds);
}
