/*
 * Builds an LED orchestrator of the requested Type, bound to one color changer and one device.
 */
using reWASDCommon.Infrastructure.LED;
using System;

namespace reWASDCommon.Infrastructure.LED.Orchestrator;
public interface IOrchestratorFactory {
    ILedOrchestrator CreateOrchestrator(Type type, IColorChanger colorChanger, LEDDeviceInfo deviceInfo);
}
