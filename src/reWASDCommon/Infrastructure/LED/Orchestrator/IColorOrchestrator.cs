/*
 * Adds a timed color mode to a stoppable LED orchestrator. The executeAfterDone callback is
 * optional and defaults to null.
 */
using JalraLia.NET.Common.ColorStuff;
using reWASDCommon.Infrastructure.Enums;
using System;

namespace reWASDCommon.Infrastructure.LED.Orchestrator;

public interface IColorOrchestrator : ILedOrchestrator
{
    void SetColorMode(zColor color, LEDColorMode colorMode, int durationMS, Action executeAfterDone = null);
}
