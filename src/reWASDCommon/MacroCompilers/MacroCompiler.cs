/*
 * Defines the constants shared by the parts of the static partial MacroCompiler class. They cover
 * timer periods, stick deadzones, touchpad scale factors, fixed macro entry indices and the
 * numbering of macro variable slots. Most variable slots are offsets from one reusable base, 157.
 * Each feature group below starts again from that base, so the groups share one range, and a slot
 * number means different things in different groups. The highest reusable slot is 201, VarMaxInUse
 * is 202, and MaxVars caps slot numbers at 255.
 */
namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
    private const ushort ModeTimerPeriod = 2;

    private const ushort GamepadShiftChangePeriod = 4;
    private const ushort ControllerWaitPeriod = 2;

    /// <summary>
    /// The virtual global button periods come in two sizes: 2 for the base and mouse timers, and 4
    /// for mouse scrolls and gamepad, which matches MappingLockTimerPeriod.
    /// </summary>
    private const ushort BaseVirtualGlobalButtonPeriod = 2;
    private const ushort VirtualGlobalButtonMouseTimerPeriod = 2;
    private const ushort VirtualGlobalButtonMouseScrollsTimerPeriod = 4;
    private const ushort VirtualGlobalButtonGamepadTimerPeriod = 4;
    private const ushort MappingLockTimerPeriod = 4;

    /// <summary>
    /// The radius deadzone is four times the per-axis deadzone, 4000 against 1000.
    /// </summary>
    private const ushort VirtualStickDeadzone = 1000;
    private const ushort VirtualStickRadiusDeadzone = 4000;

    /// <summary>
    /// Public, unlike most constants here, so code outside MacroCompiler can read this value.
    /// </summary>
    public const ushort SteamTouchpadVirtualMouseScaleFactor = 350;

    public const ushort DS4TouchpadVirtualMouseScaleFactor = 10;

    /// <summary>
    /// Test counterparts of the periods above, set to 1000 instead of 2 or 4, which gives a much
    /// larger period whenever they are chosen.
    /// </summary>
    private const ushort TestVirtualGlobalButtonGamepadTimerPeriod = 1000;
    private const ushort TestGyroTiltVirtualTimerPeriod = 1000;
    private const ushort TestBaseVirtualGlobalButtonPeriod = 1000;

    private const byte CompilerDeflectionPointMax = 10;

    private const byte TravelDistanceLast = 68;

    private const byte NewValueLast = 69;

    /// <summary>
    /// The fixed indices evaluate to 0, 1, 3, 5, 7 and 8. MacroExecuteReleaseIndex is derived from
    /// MacroStopPressMacroIndex, so changing that constant also shifts MacroExecuteReleaseIndex and
    /// MacroStartIndex.
    /// </summary>
    public const byte MacroRetIndex = 0;
    public const byte MacroResetAndRetIndex = 1;
    public const byte MacroStopPressMacroIndex = 3;
    public const byte MacroStopPressMacroAndRetIndex = 5;
    public const byte MacroStopPressMacroResetAndRetIndex = 7;
    public const byte MacroExecuteReleaseIndex = MacroStopPressMacroIndex + 5;
    /// <summary>
    /// Evaluates to 8 + 47 = 55, which leaves indices 0 to 54 before the start index.
    /// </summary>
    public const byte MacroStartIndex = MacroExecuteReleaseIndex + 47;

    /// <summary>
    /// MaskWaitOnRelease, VirtualGamepadWaitOnRelease, StartActivatorDelayOnRelease and
    /// OneKeyCustomPauseOnRelease all hold 20, but they are separate constants, so changing one
    /// leaves the others as they are.
    /// </summary>
    public const byte MaskWaitOnRelease = 20;
    public const byte MaskWaitOnLongPressTimeRelease = 70;

    public const byte VirtualGamepadWaitOnRelease = 20;
    public const byte MouseScrollVirtualGamepadDelay = 50;

    public const byte StartActivatorDelayOnRelease = 20;

    public const byte OneKeyPauseOnRelease = 10;
    public const byte OneKeyCustomPauseOnRelease = 20;

    #region Long press

    /// <summary>
    /// Evaluates to 255 - 98 = 157. Every group below numbers its slots from this base, so changing
    /// it moves all of them together.
    /// </summary>
    private const byte VarMacroReusableIndex = 255 - 98;

    public const byte VarMacroSpringDeltaXRaw = VarMacroReusableIndex;
    public const byte VarMacroSpringDeltaXRawPrev = VarMacroReusableIndex + 1;
    /// <summary>
    /// Holds the same value as VarMacroSpringDeltaXRawPrev, 158, so writing either one overwrites
    /// the other.
    /// </summary>
    public const byte VarMacroNonSpringDeltaXStickCenter = VarMacroReusableIndex + 1;
    public const byte VarMacroSpringDeltaX = VarMacroReusableIndex + 2;

    public const byte VarMacroSpringDeltaYRaw = VarMacroReusableIndex + 3;
    public const byte VarMacroSpringDeltaYRawPrev = VarMacroReusableIndex + 4;
    /// <summary>
    /// Shares slot 161 with VarMacroSpringDeltaYRawPrev, the same pairing as on the X side.
    /// </summary>
    public const byte VarMacroNonSpringDeltaYStickCenter = VarMacroReusableIndex + 4;
    public const byte VarMacroSpringDeltaY = VarMacroReusableIndex + 5;

    public const byte VarMacroSpringStickDeflectionX = VarMacroReusableIndex + 6;
    public const byte VarMacroSpringStickDeflectionXCalc = VarMacroReusableIndex + 7;
    public const byte VarMacroSpringStickDeflectionXCalcPrev = VarMacroReusableIndex + 8;

    public const byte VarMacroSpringStickDeflectionY = VarMacroReusableIndex + 9;
    public const byte VarMacroSpringStickDeflectionYCalc = VarMacroReusableIndex + 10;
    public const byte VarMacroSpringStickDeflectionYCalcPrev = VarMacroReusableIndex + 11;
    public const byte VarMacroSpringStickRadiusDelta = VarMacroReusableIndex + 12;

    public const byte VarMacroSpringDeltaX1 = VarMacroReusableIndex + 13;
    public const byte VarMacroSpringDeltaY1 = VarMacroReusableIndex + 14;

    public const byte VarMacroSpringDeltaXZeroCount = VarMacroReusableIndex + 15;
    public const byte VarMacroSpringDeltaYZeroCount = VarMacroReusableIndex + 16;

    public const byte VarMacroSpringDeltaXCorrection = VarMacroReusableIndex + 17;
    /// <summary>
    /// At base + 18 = 175, this is the highest slot of the long press group.
    /// </summary>
    public const byte VarMacroSpringDeltaYCorrection = VarMacroReusableIndex + 18;

    #endregion Long press

    #region Virtual Touch

    /// <summary>
    /// Virtual touch reuses slots 157 to 172, so these overlap long press slots with the same
    /// numbers.
    /// </summary>
    public const byte VarVirtualTouchLeftFingerValueX = VarMacroReusableIndex;
    public const byte VarVirtualTouchLeftFingerValueY = VarMacroReusableIndex + 1;

    public const byte VarVirtualTouchRightFingerValueX = VarMacroReusableIndex + 2;
    public const byte VarVirtualTouchRightFingerValueY = VarMacroReusableIndex + 3;

    public const byte VarVirtualSwipeJmpCounter = VarMacroReusableIndex + 4;

    public const byte VarVirtualLeftFingerPrevValueX = VarMacroReusableIndex + 5;
    public const byte VarVirtualLeftFingerCurValueX = VarMacroReusableIndex + 6;
    public const byte VarVirtualLeftFingerPrevValueY = VarMacroReusableIndex + 7;
    public const byte VarVirtualLeftFingerCurValueY = VarMacroReusableIndex + 8;

    public const byte VarVirtualRightFingerPrevValueX = VarMacroReusableIndex + 9;
    public const byte VarVirtualRightFingerCurValueX = VarMacroReusableIndex + 10;
    public const byte VarVirtualRightFingerPrevValueY = VarMacroReusableIndex + 11;
    public const byte VarVirtualRightFingerCurValueY = VarMacroReusableIndex + 12;

    public const byte VarVirtualLeftFingerId = VarMacroReusableIndex + 13;
    public const byte VarVirtualRightFingerId = VarMacroReusableIndex + 14;
    public const byte VarVirtualLeftFingerTempId = VarMacroReusableIndex + 15;

    #endregion Virtual Touch

    #region Virtual Stick

    /// <summary>
    /// Virtual stick needs only four slots, 157 to 160.
    /// </summary>
    public const byte VarVirtualStickPressTime = VarMacroReusableIndex;
    public const byte VarVirtualStickInitialSpeed = VarMacroReusableIndex + 1;
    public const byte VarVirtualStickAcceleration = VarMacroReusableIndex + 2;
    public const byte VarVirtualStickPressTimeCorrection = VarMacroReusableIndex + 3;

    #endregion Virtual Stick

    #region Gyro

    #region Gyro Tilt

    /// <summary>
    /// Gyro tilt takes 157 to 160 and gyro axis continues at 161 to 173, so the two gyro parts do
    /// not overlap each other.
    /// </summary>
    public const byte VarGyroModeYZLocal = VarMacroReusableIndex;
    public const byte VarGyroModeYZLocalPrev = VarMacroReusableIndex + 1;
    public const byte VarGyroTiltDisabledLocal = VarMacroReusableIndex + 2;
    public const byte VarGyroTiltDisabledPrev = VarMacroReusableIndex + 3;

    #endregion Gyro Tilt

    #region GyroAxis

    public const byte VarGyroAxisResult = VarMacroReusableIndex + 4;

    public const byte VarGyroAxisThresholdLow = VarMacroReusableIndex + 5;
    public const byte VarGyroAxisThresholdMed = VarMacroReusableIndex + 6;
    public const byte VarGyroAxisThresholdHigh = VarMacroReusableIndex + 7;

    public const byte VarGyroAxisX = VarMacroReusableIndex + 8;
    public const byte VarGyroAxisY = VarMacroReusableIndex + 9;
    public const byte VarGyroAxisZ = VarMacroReusableIndex + 10;

    public const byte VarGyroAxisXPrev = VarMacroReusableIndex + 11;
    public const byte VarGyroAxisYPrev = VarMacroReusableIndex + 12;
    public const byte VarGyroAxisZPrev = VarMacroReusableIndex + 13;

    public const byte VarGyroAxisXDelta = VarMacroReusableIndex + 14;
    public const byte VarGyroAxisYDelta = VarMacroReusableIndex + 15;
    public const byte VarGyroAxisZDelta = VarMacroReusableIndex + 16;

    #endregion GyroAxis

    #endregion Gyro

    #region Analog

    #region SingleAxis

    /// <summary>
    /// Single axis takes 157 to 160 and analog group axis continues at 161 to 170, so the two
    /// analog parts do not collide.
    /// </summary>
    public const byte VarSingleAxisResult = VarMacroReusableIndex;
    public const byte VarSingleAxisThresholdLow = VarMacroReusableIndex + 1;
    public const byte VarSingleAxisThresholdMed = VarMacroReusableIndex + 2;
    public const byte VarSingleAxisThresholdHigh = VarMacroReusableIndex + 3;

    #endregion SingleAxis

    #region AnalogGroupAxis

    public const byte VarAnalogGroupAxisZoneResult = VarMacroReusableIndex + 4;
    public const byte VarAnalogGroupAxisDirectionResult = VarMacroReusableIndex + 5;
    public const byte VarAnalogGroupAxisAngleSensitivityX = VarMacroReusableIndex + 6;
    public const byte VarAnalogGroupAxisAngleSensitivityY = VarMacroReusableIndex + 7;
    public const byte VarAnalogGroupAxisThresholdLowX = VarMacroReusableIndex + 8;
    public const byte VarAnalogGroupAxisThresholdLowY = VarMacroReusableIndex + 9;
    public const byte VarAnalogGroupAxisThresholdMedX = VarMacroReusableIndex + 10;
    public const byte VarAnalogGroupAxisThresholdMedY = VarMacroReusableIndex + 11;
    public const byte VarAnalogGroupAxisThresholdHighX = VarMacroReusableIndex + 12;
    public const byte VarAnalogGroupAxisThresholdHighY = VarMacroReusableIndex + 13;

    #endregion AnalogGroupAxis

    #endregion Analog

    /// <summary>
    /// These two slots, 157 and 158, are reused in the same way as the groups above.
    /// </summary>
    public const byte VarPhysSlotLocal = VarMacroReusableIndex;
    public const byte VarPhysSlotNew = VarMacroReusableIndex + 1;

    public const byte VarVirtualGlobalButtonBase = VarMacroReusableIndex;

    public const byte VarVirtualGlobalButtonJumpToLayerExecuted = VarMacroReusableIndex + 1;

    public const byte VarVirtualGlobalButtonJumpToLayerExecutedDoubleActivator = VarMacroReusableIndex + 2;

    public const byte VarVirtualGlobalButtonJumpToLayerExecutedTripleActivator = VarMacroReusableIndex + 3;

    public const byte VarVirtualGlobalButtonConvertToVirtual = VarMacroReusableIndex + 4;
    public const byte VarVirtualGlobalButtonBaseCheckReleaseForExit = VarMacroReusableIndex + 5;

    /// <summary>
    /// Each of the three layer ranges spans 13 slots, from its Layer0 through Layer0 + 12. That
    /// gives 163 to 175, 176 to 188 and 189 to 201, and each range starts one past the previous
    /// Last.
    /// </summary>
    public const byte VarVirtualGlobalButtonLayer0 = VarMacroReusableIndex + 6;
    public const byte VarVirtualGlobalButtonLayerLast =
        VarVirtualGlobalButtonLayer0 + 12;

    public const byte VarVirtualGlobalButtonMappingLayer0 =
        VarVirtualGlobalButtonLayerLast + 1;
    public const byte VarVirtualGlobalButtonMappingLayerLast =
        VarVirtualGlobalButtonMappingLayer0 + 12;

    public const byte VarVirtualGlobalButtonMappingLockLayer0 =
        VarVirtualGlobalButtonMappingLayerLast + 1;

    public const byte VarVirtualGlobalButtonMappingLockLayerLast =
        VarVirtualGlobalButtonMappingLockLayer0 + 12;

    /// <summary>
    /// Must equal the highest slot in any group. Checked group by group, the mapping lock range
    /// ends highest, at 201, so a new slot above that has to move this constant.
    /// </summary>
    private const byte VarMacroReusableVarsLastIndex = VarVirtualGlobalButtonMappingLockLayerLast;

    /// <summary>
    /// Evaluates to 202, the first slot above the reusable range. These are byte constants, so any
    /// sum that passes 255 is a compile-time error rather than a wrap-around.
    /// </summary>
    public const byte VarMaxInUse = VarMacroReusableVarsLastIndex + 1;
    public const byte MaxVars = 255;
}
