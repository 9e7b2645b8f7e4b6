/*
 * Plays LED color effects on one device for a set time. SetColorMode starts a background run that
 * drives the chosen mode through IColorChanger while a delay of durationMS counts down. When the
 * delay ends, the run resets the LEDs and calls an optional callback. A single
 * CancellationTokenSource is the shared state: while it is set, new requests are ignored, and
 * cancelling it ends the looping modes. When Stop cancels it, the run ends early without the
 * callback. The animated modes are timed loops of SetColor calls, most of them fades built by
 * DoGradient, with timings from LedTimings.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using JalraLia.NET.Common.ColorStuff;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.LED.Orchestrator
{
    public class ColorOrchestrator : IColorOrchestrator
    {
        private readonly IColorChanger _colorChanger;
        private readonly LEDDeviceInfo _deviceInfo;
        /// <summary>
        /// Non-null exactly while a run is active; it is created in SetColorModeAsync and cleared
        /// only by ResetCtSource.
        /// </summary>
        private CancellationTokenSource _ctSource;


        public ColorOrchestrator(IColorChanger colorChanger, LEDDeviceInfo deviceInfo)
        {
            _colorChanger = colorChanger;
            _deviceInfo = deviceInfo;
        }


        /// <summary>
        /// Returns at once and does not wait for the effect; the callback runs later on whatever
        /// thread the run completes on, and only if the run reaches its full duration.
        /// </summary>
        public void SetColorMode(zColor color, LEDColorMode colorMode, int durationMS, Action executeAfterDone = null)
        {
            #pragma warning disable CS4014
            SetColorModeAsync(color, colorMode, durationMS, executeAfterDone);
            #pragma warning restore CS4014
        }

        private async Task SetColorModeAsync(zColor color, LEDColorMode colorMode, int durationMS, Action executeAfterDone)
        {
            // A request made during a running effect is dropped rather than queued or replacing
            // it; call Stop first to switch modes.
            if (IsInProgress || durationMS <= 0)
            {
                return;
            }
            
            _ctSource = new CancellationTokenSource();
            var ct = _ctSource.Token;
            
            try
            {
                await Task.Run(async () =>
                {
                    // The color mode keeps running until durationMS elapses and the token is
                    // cancelled; a mode that fails ends the run at once and its exception
                    // reaches the catch below.
                    var colorModeTask = RunColorMode(colorMode, color, ct);
                    // For None and Solid the mode task finishes at once, so the run is held open
                    // by this delay alone. For example, Solid with durationMS 3000 sets the color
                    // once, waits three seconds, then resets.
                    var durationTask = Task.Delay(durationMS, ct);
                    await Task.WhenAny(colorModeTask, durationTask);
                    // Without this check a mode that threw (such as an unknown enum value) would
                    // go unnoticed until the delay ran out.
                    if (colorModeTask.IsFaulted)
                    {
                        await colorModeTask;
                    }
                    // Throws TaskCanceledException if Stop cancelled the token first, which skips
                    // FinishTask below.
                    await durationTask;
                },
                ct);
            }
            catch (TaskCanceledException)
            {
                // Cancellation means Stop already cleared the token source and handled the LED
                // reset, so nothing more is done here.
                return;
            }
            catch (Exception ex)
            {
                Tracer.TraceWriteTag(" - LEDService", "ColorOrchestrator.SetLedMode() exception - " + ex.Message, false);
                // The failed run gives way, so the next SetColorMode is not ignored.
                ResetCtSource();
                return;
            }

            // Reached only when the full duration elapsed; FinishTask's cancel is what stops the
            // still-looping animated mode.
            FinishTask(executeAfterDone);
        }
        
        public void Stop(bool resetLeds)
        {
            // A false result means no run is active, so the LEDs are left untouched even if
            // resetLeds is true.
            if (!ResetCtSource())
            {
                return;
            }
            
            if (resetLeds)
            {
                _colorChanger.Reset(_deviceInfo);
            }
        }


        private void FinishTask(Action executeAfterDone)
        {
            // If Stop won the race and already cleared the source, the reset and callback are
            // skipped so they do not happen twice.
            if (!ResetCtSource())
            {
                return;
            }
            
            _colorChanger.Reset(_deviceInfo);
            executeAfterDone?.Invoke();
        }

        /// <summary>
        /// Returns whether a run was actually ended; callers use this to decide whether to do their
        /// own cleanup.
        /// </summary>
        private bool ResetCtSource()
        {
            if (!IsInProgress)
            {
                return false;
            }
            
            _ctSource.Cancel(); // this triggers ct in the middle of Task.Delay which throws TaskCanceledException
            _ctSource.Dispose();
            _ctSource = null;
            return true;
        }
        
        private bool IsInProgress => _ctSource != null;


        /// <summary>
        /// Animated modes never complete on their own; they end only by throwing when ct is
        /// cancelled during one of their delays.
        /// </summary>
        private async Task RunColorMode(LEDColorMode colorMode, zColor color, CancellationToken ct)
        {
            switch (colorMode)
            {
                case LEDColorMode.None:
                    _colorChanger.SetColor(_deviceInfo, new zColor(Colors.Black));
                    break;

                case LEDColorMode.Solid:
                    _colorChanger.SetColor(_deviceInfo, color);
                    break;

                case LEDColorMode.Shimmer:
                    await DoShimmer(_deviceInfo, color, ct);
                    break;

                case LEDColorMode.Heartbeat:
                    await DoHeartbeat(_deviceInfo, color, ct);
                    break;

                case LEDColorMode.Stroboscope:
                    await DoStroboscope(_deviceInfo, color, ct);
                    break;

                case LEDColorMode.Breath:
                    await DoBreath(_deviceInfo, color, ct);
                    break;

                case LEDColorMode.Rainbow:
                    await DoRainbow(_deviceInfo, ct);
                    break;

                // This throw surfaces as a faulted task, which SetColorModeAsync awaits and logs.
                default:
                    throw new ArgumentOutOfRangeException(nameof(colorMode), colorMode, null);
            }
        }
        
        /// <summary>
        /// Shimmer, heartbeat and breath repeat their pass, like stroboscope and rainbow, until ct
        /// is cancelled.
        /// </summary>
        private async Task DoShimmer(LEDDeviceInfo ledDeviceInfo, zColor color, CancellationToken ct)
        {
            while (true)
            {
                await DoGradient(ledDeviceInfo, LedTimings.Shimmer.SaturateMS, new zColor(Colors.Black), color, ct);
                await Task.Delay(LedTimings.Shimmer.FullColorTimeMS, ct);
                await DoGradient(ledDeviceInfo, LedTimings.Shimmer.SaturateMS, color, new zColor(Colors.Black), ct);
                await Task.Delay(LedTimings.Shimmer.DelayMS, ct);
            }
        }
        
        /// <summary>
        /// Two fade-in/fade-out pulses per cycle, separated by Delay1MS and followed by the
        /// longer-cycle gap Delay2MS.
        /// </summary>
        private async Task DoHeartbeat(LEDDeviceInfo ledDeviceInfo, zColor color, CancellationToken ct)
        {
            while (true)
            {
                await DoGradient(ledDeviceInfo, LedTimings.Heartbeat.SaturateMS, new zColor(Colors.Black), color, ct);
                await Task.Delay(LedTimings.Heartbeat.FullColorTimeMS, ct);
                await DoGradient(ledDeviceInfo, LedTimings.Heartbeat.SaturateMS, color, new zColor(Colors.Black), ct);
                await Task.Delay(LedTimings.Heartbeat.Delay1MS, ct);
                await DoGradient(ledDeviceInfo, LedTimings.Heartbeat.SaturateMS, new zColor(Colors.Black), color, ct);
                await Task.Delay(LedTimings.Heartbeat.FullColorTimeMS, ct);
                await DoGradient(ledDeviceInfo, LedTimings.Heartbeat.SaturateMS, color, new zColor(Colors.Black), ct);
                await Task.Delay(LedTimings.Heartbeat.Delay2MS, ct);
            }
        }
        
        /// <summary>
        /// One cycle is off-wait, on, on-wait, off, so a full flash period is twice
        /// DelayBetweenFlashesMS.
        /// </summary>
        private async Task DoStroboscope(LEDDeviceInfo ledDeviceInfo, zColor color, CancellationToken ct)
        {
            while (true)
            {
                await Task.Delay(LedTimings.Stroboscope.DelayBetweenFlashesMS, ct);
                _colorChanger.SetColor(ledDeviceInfo, color);
                await Task.Delay(LedTimings.Stroboscope.DelayBetweenFlashesMS, ct);
                _colorChanger.SetColor(ledDeviceInfo, new zColor(Colors.Black));
            }
        }

        private async Task DoBreath(LEDDeviceInfo ledDeviceInfo, zColor color, CancellationToken ct)
        {
            while (true)
            {
                await DoGradient(ledDeviceInfo, LedTimings.Breath.SaturateMS, new zColor(Colors.Black), color, ct);
                await Task.Delay(LedTimings.Breath.FullColorTimeMS, ct);
                await DoGradient(ledDeviceInfo, LedTimings.Breath.SaturateMS, color, new zColor(Colors.Black), ct);
                await Task.Delay(LedTimings.Breath.DelayMS, ct);
            }
        }
        
        /// <summary>
        /// msPassed is incremented before each update, so the first loop color is already one step
        /// past the red set just above.
        /// </summary>
        private async Task DoRainbow(LEDDeviceInfo ledDeviceInfo, CancellationToken ct)
        {
            var msPassed = 0;
            _colorChanger.SetColor(ledDeviceInfo, Rainbow(0));
            while (true)
            {
                msPassed += LedTimings.Rainbow.ColorUpdateDelayMS;
                // Progress counts whole hue cycles, with one cycle lasting TransitionTimeSec
                // seconds; when msPassed equals TransitionTimeSec * 1000, progress is 1, and
                // removing the whole part wraps the hue back to red.
                var progress = msPassed / (double)LedTimings.Rainbow.TransitionTimeSec / 1000;
                var newColor = Rainbow(progress - Math.Truncate(progress));
                _colorChanger.SetColor(ledDeviceInfo, newColor);
                await Task.Delay(LedTimings.Rainbow.ColorUpdateDelayMS, ct);
            }
        }

        /// <summary>
        /// When transitionTimeMS is zero or negative, the loop does not run and no color is set.
        /// </summary>
        private async Task DoGradient(LEDDeviceInfo ledDeviceInfo, int transitionTimeMS, zColor from, zColor to, CancellationToken ct)
        {
            // The non-fixed step aims for about 100 updates per fade. For example, 250 ms gives a
            // 3 ms step and 84 updates, at fractions 0/250 through 249/250.
            var timerStep = LedTimings.UseFixedGradientUpdateTimimg
                ? LedTimings.FixedGradientUpdateTimingMS
                : (int)Math.Ceiling(transitionTimeMS / 100d);
            var msPassed = 0;
            while (msPassed < transitionTimeMS)
            {
                var fraction = msPassed / (double)transitionTimeMS;
                if (fraction > 1)
                {
                    fraction = 1;
                }
                var newColor = Interpolate(from, to, fraction);
                _colorChanger.SetColor(ledDeviceInfo, newColor);

                await Task.Delay(timerStep, ct);
                msPassed += timerStep;
            }
        }
        
        
        /// <summary>
        /// Alpha is always 255; only the red, green and blue channels are blended.
        /// </summary>
        private static zColor Interpolate(zColor color1, zColor color2, double fraction)
        {
            var r = Interpolate(color1.R, color2.R, fraction);
            var g = Interpolate(color1.G, color2.G, fraction);
            var b = Interpolate(color1.B, color2.B, fraction);
            return new zColor(255, r, g, b);
        }

        /// <summary>
        /// Linear blend, floored; for example, 0 to 200 at fraction 0.5 gives 100.
        /// </summary>
        private static byte Interpolate(double d1, double d2, double fraction)
        {
            return (byte)Math.Floor(Math.Abs(d1 + (d2 - d1) * fraction));
        }

        /// <summary>
        /// Maps a progress value to a fully saturated hue by splitting each whole cycle into six
        /// sectors, running red, yellow, green, cyan, blue, magenta and back to red.
        /// </summary>
        private static zColor Rainbow(double progress)
        {
            // div runs from 0 up to just under 6; its integer part picks the sector, and its
            // fractional part is how far through that sector the color is.
            var div = Math.Abs(progress % 1) * 6;
            var ascending = (byte)(div % 1 * 255);
            var descending = (byte)(255 - ascending);

            // Example: progress 0.25 gives div 1.5, so sector 1; ascending is 127 (127.5 cast
            // down) and descending is 128, giving R 128, G 255, B 0, between yellow and green.
            var color = (int)div switch
            {
                0 => new zColor(255, 255, ascending, 0),
                1 => new zColor(255, descending, 255, 0),
                2 => new zColor(255, 0, 255, ascending),
                3 => new zColor(255, 0, descending, 255),
                4 => new zColor(255, ascending, 0, 255),
                _ => new zColor(255, 255, 0, descending)
            };

            return color;
        }
    }
}
