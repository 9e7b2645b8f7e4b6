namespace reWASDCommon.Infrastructure.LED
{
    public static class LedTimings
    {
        //use fixed value (FixedGradientUpdateTimingMS) or calculated value (depents on gradient color timings and gradient lenght) to update gradients
        public static bool UseFixedGradientUpdateTimimg = true;
        //fixed value for gradient update timing
        public static int FixedGradientUpdateTimingMS = 30;
        /// <summary>
        /// All timings are mutable statics shared process-wide, so a change affects every effect
        /// that reads them.
        /// </summary>
        public static class Shimmer
        {
            public static int SaturateMS = 800;
            public static int FullColorTimeMS = 10;
            public static int DelayMS = 80;
        }
        public static class Breath
        {
            public static int SaturateMS = 1600;
            public static int FullColorTimeMS = 30;
            public static int DelayMS = 1000;
        }
        public static class Heartbeat
        {
            public static int SaturateMS = 80;
            /// <summary>
            /// Zero means the heartbeat holds full colour for no time between its rise and fall.
            /// </summary>
            public static int FullColorTimeMS = 0;
            /// <summary>
            /// Heartbeat uses two delays, Delay1MS and Delay2MS, where the other effects use one
            /// DelayMS.
            /// </summary>
            public static int Delay1MS = 20;
            public static int Delay2MS = 800;
        }

        public static class Stroboscope
        {
            public static int DelayBetweenFlashesMS = 80;
        }

        public static class Rainbow
        {
            // TransitionTimeSec = Rainbow Timing // in seconds
            public static int TransitionTimeSec = 10;

            //Depends on rainbow IndependantLEDColorUpdate. Smaller value, the faster it transition.
            public static int ColorUpdateDelayMS = 30;
        }

        public static class PlayerLed
        {
            public static int DelayBetweenFlashesMS = 80;
            public static int WarningBlinkingMS = 100;
            public static int CriticalBlinkingMS = 40;
        }
    }
}
