/*
 * Sorts GamepadButton enum values into families (sticks, third stick, triggers, mouse, gyro tilt,
 * trackpads, touchpad and the pressure zones of face buttons, bumpers and D-pad) and derives
 * related values from them. The methods are extension methods on one value and keep no state, so
 * they can be called in any order. Broad tests are built by OR-ing narrower ones: IsAnyStick calls
 * IsLeftStick, which calls IsLeftStickDirection and IsLeftStickZone, which in turn uses
 * per-direction switches. Editing a narrow test therefore changes every test above it. Other
 * methods decide which mapping features a button supports, sometimes per ControllerTypeEnum, and
 * convert buttons into zone levels, categories, directions or counterpart buttons.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class GamepadButtonExtensions
    {
        /// <summary>
        /// Rejects exactly the three members BTN_EMPTY, BTN_LAST_ITEM and BTN_NOT_SELECTED and
        /// accepts every other value, including members that no other test in this class
        /// recognises.
        /// </summary>
        public static bool IsRealButton(this GamepadButton gb)
        {
            return gb != GamepadButton.BTN_EMPTY && gb != GamepadButton.BTN_LAST_ITEM && gb != GamepadButton.BTN_NOT_SELECTED;
        }

        /// <summary>
        /// Matches only the four plain D-pad members. Their pressure zones such as BTN_DPAD_UP_LOW
        /// are separate members tested by IsDPADZone, and GetZone derives those zones from these
        /// four.
        /// </summary>
        public static bool IsDPAD(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_DPAD_LEFT || gb == GamepadButton.BTN_DPAD_UP ||
                   gb == GamepadButton.BTN_DPAD_RIGHT || gb == GamepadButton.BTN_DPAD_DOWN;
        }

        /// <summary>
        /// The four face buttons BUTTON_1 to BUTTON_4. IsRightDS3AnalogButton treats the same four
        /// as pressure-capable, and GetZone maps them to the cross, circle, square and triangle
        /// zone members.
        /// </summary>
        public static bool IsDiamond(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_1 || gb == GamepadButton.BUTTON_2 ||
                   gb == GamepadButton.BUTTON_3 || gb == GamepadButton.BUTTON_4;
        }

        /// <summary>
        /// True for the four mouse directions and for every mouse zone, plain or directional.
        /// Scroll members are not included here; IsAnyMouseAnalog pairs directions with scroll
        /// instead.
        /// </summary>
        public static bool IsMouseStick(this GamepadButton gb)
        {
            return gb.IsMouseDirection() || gb.IsMouseZone();
        }

        /// <summary>
        /// Four scroll members. IsAnalog counts them as analog, and both IsGamepadMappingAvailiable
        /// and IsShiftModifierable refuse them.
        /// </summary>
        public static bool IsMouseScroll(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_SCROLL_UP || gb == GamepadButton.BTN_MOUSE_SCROLL_DOWN ||
                   gb == GamepadButton.BTN_MOUSE_SCROLL_LEFT || gb == GamepadButton.BTN_MOUSE_SCROLL_RIGHT;
        }

        /// <summary>
        /// Covers the eight left stick directions, diagonals included, plus all 15 left stick zone
        /// members. The stick clicks are not part of this test; they are checked by
        /// IsLeftStickClick.
        /// </summary>
        public static bool IsLeftStick(this GamepadButton gb)
        {
            return gb.IsLeftStickDirection() || gb.IsLeftStickZone();
        }

        /// <summary>
        /// Same shape as IsLeftStick for the right stick: eight directions plus 15 zone members,
        /// with the click excluded.
        /// </summary>
        public static bool IsRightStick(this GamepadButton gb)
        {
            return gb.IsRightStickDirection() || gb.IsRightStickZone();
        }

        /// <summary>
        /// Same shape for the third stick: the BTN_THUMBSTICK_3 directions plus its zones.
        /// IsAnyStick and IsAnyStickZone include this family alongside the two main sticks.
        /// </summary>
        public static bool IsAdditionalStick(this GamepadButton gb)
        {
            return gb.IsAdditionalStickDirection() || gb.IsAdditionalStickZone();
        }

        /// <summary>
        /// Eight members, four cardinal and four diagonal. Is3StickDirection covers only the
        /// cardinal four, and the XAxis and YAxis tests split those four into pairs.
        /// </summary>
        public static bool IsAdditionalStickDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_THUMBSTICK_3_LEFT
                   || gb == GamepadButton.BTN_THUMBSTICK_3_UP
                   || gb == GamepadButton.BTN_THUMBSTICK_3_DOWN
                   || gb == GamepadButton.BTN_THUMBSTICK_3_RIGHT
                   || gb == GamepadButton.BTN_THUMBSTICK_3_UP_LEFT
                   || gb == GamepadButton.BTN_THUMBSTICK_3_UP_RIGHT
                   || gb == GamepadButton.BTN_THUMBSTICK_3_DOWN_LEFT
                   || gb == GamepadButton.BTN_THUMBSTICK_3_DOWN_RIGHT;
        }

        /// <summary>
        /// The plain LOW, MED and HIGH members plus the twelve directional zone members, 15 in all.
        /// </summary>
        public static bool IsAdditionalStickZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_THUMBSTICK_3_LOW || gb == GamepadButton.BTN_THUMBSTICK_3_MED ||
                   gb == GamepadButton.BTN_THUMBSTICK_3_HIGH || gb.IsAdditionalStickZoneDirectional();
        }

        /// <summary>
        /// ORs the four per-direction switches below. A new directional zone member must be added
        /// to one of them before this test, IsAnyDirectionalZone or GetDirection can see it.
        /// </summary>
        public static bool IsAdditionalStickZoneDirectional(this GamepadButton gb)
        {
            return gb.IsAdditionalStickZoneDirectionalLeft() || gb.IsAdditionalStickZoneDirectionalUp() ||
                   gb.IsAdditionalStickZoneDirectionalRight() || gb.IsAdditionalStickZoneDirectionalDown();
        }

        /// <summary>
        /// Each per-direction switch lists exactly the LOW, MED and HIGH variants of one direction.
        /// IsAnyLeftDirectionalZone and GetDirection rely on this switch to report Direction.Left
        /// for the third stick.
        /// </summary>
        public static bool IsAdditionalStickZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_THUMBSTICK_3_LOW_LEFT => true,
                GamepadButton.BTN_THUMBSTICK_3_MED_LEFT => true,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Up variants of the third stick zones; read by IsAnyUpDirectionalZone and so by
        /// GetDirection.
        /// </summary>
        public static bool IsAdditionalStickZoneDirectionalUp(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_THUMBSTICK_3_LOW_UP => true,
                GamepadButton.BTN_THUMBSTICK_3_MED_UP => true,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_UP => true,
                _ => false
            };
        }

        /// <summary>
        /// Right variants of the third stick zones; read by IsAnyRightDirectionalZone.
        /// </summary>
        public static bool IsAdditionalStickZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_THUMBSTICK_3_LOW_RIGHT => true,
                GamepadButton.BTN_THUMBSTICK_3_MED_RIGHT => true,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_RIGHT => true,
                _ => false
            };
        }

        /// <summary>
        /// Down variants of the third stick zones; read by IsAnyDownDirectionalZone.
        /// </summary>
        public static bool IsAdditionalStickZoneDirectionalDown(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_THUMBSTICK_3_LOW_DOWN => true,
                GamepadButton.BTN_THUMBSTICK_3_MED_DOWN => true,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_DOWN => true,
                _ => false
            };
        }


        /// <summary>
        /// The four cardinal mouse members. IsKeyComboMappingAvailiable refuses exactly this set,
        /// and IsMouseStickXAxis and IsMouseStickYAxis split it into pairs.
        /// </summary>
        public static bool IsMouseDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LEFT || gb == GamepadButton.BTN_MOUSE_UP ||
                   gb == GamepadButton.BTN_MOUSE_DOWN || gb == GamepadButton.BTN_MOUSE_RIGHT;
        }

        /// <summary>
        /// The widest gyro test. It covers the gyro tilt directions, the two leans, the separate
        /// BTN_TILT_* directions and every tilt zone, lean zones included, through IsGyroTiltZone.
        /// </summary>
        public static bool IsGyroTilt(this GamepadButton gb)
        {
            return gb.IsGyroTiltDirection() || gb.IsGyroLean() || gb.IsTiltDirection() || gb.IsGyroTiltZone();
        }

        /// <summary>
        /// Same as IsGyroTilt but without zones. IsGamepadMappingAvailiable and both IsJoyCon
        /// checks use it where only direction members should count.
        /// </summary>
        public static bool IsAnyGyroTiltDirection(this GamepadButton gb)
        {
            return gb.IsGyroTiltDirection() || gb.IsGyroLean() || gb.IsTiltDirection();
        }

        /// <summary>
        /// BTN_GYRO_TILT_* cardinal directions only. The separate BTN_TILT_* family is matched by
        /// IsTiltDirection, and IsAnalog counts both families as analog.
        /// </summary>
        public static bool IsGyroTiltDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LEFT || gb == GamepadButton.BTN_GYRO_TILT_UP ||
                   gb == GamepadButton.BTN_GYRO_TILT_DOWN || gb == GamepadButton.BTN_GYRO_TILT_RIGHT;
        }

        /// <summary>
        /// The BTN_TILT_* cardinal family, kept apart from BTN_GYRO_TILT_*.
        /// GetGamepadButtonCategory has no case for it, so it falls to None there.
        /// </summary>
        public static bool IsTiltDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TILT_LEFT || gb == GamepadButton.BTN_TILT_UP ||
                   gb == GamepadButton.BTN_TILT_DOWN || gb == GamepadButton.BTN_TILT_RIGHT;
        }

        /// <summary>
        /// The two lean members. IsAnalog does not call this test, so a lean member counts as
        /// digital there, while IsAnyGyroTiltDirection and IsGyroTilt include it.
        /// </summary>
        public static bool IsGyroLean(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LEAN_LEFT || gb == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT;
        }

        /// <summary>
        /// Groups left and right tilt with the two leans; up and down are excluded.
        /// </summary>
        public static bool IsGyroYZDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LEFT || gb == GamepadButton.BTN_GYRO_TILT_RIGHT ||
                   gb == GamepadButton.BTN_GYRO_TILT_LEAN_LEFT || gb == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT;
        }

        /// <summary>
        /// Exactly the six lean zone members. They are also part of IsGyroTiltZoneDirectional, and
        /// so part of IsGyroTiltZone.
        /// </summary>
        public static bool IsGyroLeanZone(this GamepadButton gb)
        {
            return gb.IsGyroTiltLeanZoneDirectionalLeft() || gb.IsGyroTiltLeanZoneDirectionalRight();
        }

        /// <summary>
        /// The plain LOW, MED and HIGH members plus the directional tilt zones, which here include
        /// the lean zones: 3 + 12 + 6 = 21 members.
        /// </summary>
        public static bool IsGyroTiltZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_GYRO_TILT_LOW || gb == GamepadButton.BTN_GYRO_TILT_MED ||
                   gb == GamepadButton.BTN_GYRO_TILT_HIGH ||
                   gb.IsGyroTiltZoneDirectional();
        }

        /// <summary>
        /// Unlike the stick versions, this also ORs in the lean-left and lean-right zone switches.
        /// As a result IsAnyNonDirectionalZone treats lean zones as directional, and IsGyroTiltZone
        /// includes them.
        /// </summary>
        public static bool IsGyroTiltZoneDirectional(this GamepadButton gb)
        {
            return gb.IsGyroTiltZoneDirectionalLeft() || gb.IsGyroTiltLeanZoneDirectionalLeft() ||
                   gb.IsGyroTiltZoneDirectionalUp() ||
                   gb.IsGyroTiltZoneDirectionalRight() || gb.IsGyroTiltLeanZoneDirectionalRight() ||
                   gb.IsGyroTiltZoneDirectionalDown();
        }

        /// <summary>
        /// Left tilt zones without the lean variants. Because lean zones stay out of this switch,
        /// IsAnyLeftDirectionalZone does not match them and GetDirection can return LeanLeft
        /// instead of Left.
        /// </summary>
        public static bool IsGyroTiltZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LOW_LEFT => true,
                GamepadButton.BTN_GYRO_TILT_MED_LEFT => true,
                GamepadButton.BTN_GYRO_TILT_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Lean-left zones are kept in their own switch. IsAnyLeanLeftDirectionalZone wraps this
        /// switch, and GetDirection maps its members to Direction.LeanLeft.
        /// </summary>
        public static bool IsGyroTiltLeanZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LEAN_LOW_LEFT => true,
                GamepadButton.BTN_GYRO_TILT_LEAN_MED_LEFT => true,
                GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Up tilt zones; read by IsAnyUpDirectionalZone.
        /// </summary>
        public static bool IsGyroTiltZoneDirectionalUp(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LOW_UP => true,
                GamepadButton.BTN_GYRO_TILT_MED_UP => true,
                GamepadButton.BTN_GYRO_TILT_HIGH_UP => true,
                _ => false
            };
        }

        /// <summary>
        /// Right tilt zones without the lean variants; the lean-right zones are matched by the next
        /// switch.
        /// </summary>
        public static bool IsGyroTiltZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LOW_RIGHT => true,
                GamepadButton.BTN_GYRO_TILT_MED_RIGHT => true,
                GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT => true,
                _ => false
            };
        }

        /// <summary>
        /// Lean-right zones; IsAnyLeanRightDirectionalZone wraps this switch, and GetDirection maps
        /// its members to Direction.LeanRight.
        /// </summary>
        public static bool IsGyroTiltLeanZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LEAN_LOW_RIGHT => true,
                GamepadButton.BTN_GYRO_TILT_LEAN_MED_RIGHT => true,
                GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_RIGHT => true,
                _ => false
            };
        }


        /// <summary>
        /// Down tilt zones; read by IsAnyDownDirectionalZone.
        /// </summary>
        public static bool IsGyroTiltZoneDirectionalDown(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_GYRO_TILT_LOW_DOWN => true,
                GamepadButton.BTN_GYRO_TILT_MED_DOWN => true,
                GamepadButton.BTN_GYRO_TILT_HIGH_DOWN => true,
                _ => false
            };
        }

        /// <summary>
        /// Eight members: four cardinal and four diagonal. RevertStickAxis accepts this whole set
        /// through its guard but mirrors only the cardinal four.
        /// </summary>
        public static bool IsLeftStickDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP_RIGHT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_LEFT ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_RIGHT;
        }

        /// <summary>
        /// Cardinal X members of the left stick only. Diagonals match neither this test nor the
        /// Y-axis test; for example, BTN_LEFT_THUMBSTICK_UP_LEFT returns false from both.
        /// </summary>
        public static bool IsLeftStickDirectionXAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT;
        }

        /// <summary>
        /// Cardinal Y members of the left stick only; diagonals excluded.
        /// </summary>
        public static bool IsLeftStickDirectionYAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN;
        }

        /// <summary>
        /// Right stick counterpart of IsLeftStickDirection, with eight members.
        /// ConvertRightStickDirectionToAdditionalStick maps exactly these eight to third stick
        /// members.
        /// </summary>
        public static bool IsRightStickDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT;
        }
        /// <summary>
        /// The four cardinal third stick members. For any input it gives the same result as
        /// IsAdditionalStickDirectionXAxis OR IsAdditionalStickDirectionYAxis.
        /// </summary>
        public static bool Is3StickDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_THUMBSTICK_3_LEFT ||
                   gb == GamepadButton.BTN_THUMBSTICK_3_UP ||
                   gb == GamepadButton.BTN_THUMBSTICK_3_DOWN ||
                   gb == GamepadButton.BTN_THUMBSTICK_3_RIGHT;
        }

        /// <summary>
        /// Cardinal X members of the right stick only.
        /// </summary>
        public static bool IsRightStickDirectionXAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
        }

        /// <summary>
        /// Cardinal Y members of the right stick only.
        /// </summary>
        public static bool IsRightStickDirectionYAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
        }

        /// <summary>
        /// Cardinal X members of the third stick; IsAnyXStickDirection includes the same pair.
        /// </summary>
        public static bool IsAdditionalStickDirectionXAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_THUMBSTICK_3_LEFT || gb == GamepadButton.BTN_THUMBSTICK_3_RIGHT;
        }

        /// <summary>
        /// Cardinal Y members of the third stick.
        /// </summary>
        public static bool IsAdditionalStickDirectionYAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_THUMBSTICK_3_UP || gb == GamepadButton.BTN_THUMBSTICK_3_DOWN;
        }

        /// <summary>
        /// Plain mouse LOW, MED and HIGH plus twelve directional members. IsAnyZone and
        /// IsAnyZoneWithoutTriggers include the mouse zones, but IsAnyStickZone does not.
        /// </summary>
        public static bool IsMouseZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LOW || gb == GamepadButton.BTN_MOUSE_MED ||
                   gb == GamepadButton.BTN_MOUSE_HIGH || gb.IsMouseZoneDirectional();
        }

        /// <summary>
        /// ORs the four mouse per-direction switches below.
        /// </summary>
        public static bool IsMouseZoneDirectional(this GamepadButton gb)
        {
            return gb.IsMouseZoneDirectionalLeft() || gb.IsMouseZoneDirectionalUp() ||
                   gb.IsMouseZoneDirectionalRight() || gb.IsMouseZoneDirectionalDown();
        }

        /// <summary>
        /// Left mouse zones at the three levels; read by IsAnyLeftDirectionalZone.
        /// </summary>
        public static bool IsMouseZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_MOUSE_LOW_LEFT => true,
                GamepadButton.BTN_MOUSE_MED_LEFT => true,
                GamepadButton.BTN_MOUSE_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Up mouse zones at the three levels.
        /// </summary>
        public static bool IsMouseZoneDirectionalUp(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_MOUSE_LOW_UP => true,
                GamepadButton.BTN_MOUSE_MED_UP => true,
                GamepadButton.BTN_MOUSE_HIGH_UP => true,
                _ => false
            };
        }

        /// <summary>
        /// Right mouse zones at the three levels.
        /// </summary>
        public static bool IsMouseZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_MOUSE_LOW_RIGHT => true,
                GamepadButton.BTN_MOUSE_MED_RIGHT => true,
                GamepadButton.BTN_MOUSE_HIGH_RIGHT => true,
                _ => false
            };
        }

        /// <summary>
        /// Down mouse zones at the three levels.
        /// </summary>
        public static bool IsMouseZoneDirectionalDown(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_MOUSE_LOW_DOWN => true,
                GamepadButton.BTN_MOUSE_MED_DOWN => true,
                GamepadButton.BTN_MOUSE_HIGH_DOWN => true,
                _ => false
            };
        }

        /// <summary>
        /// Plain LOW, MED and HIGH members plus the twelve directional left stick zones.
        /// GetGamepadButtonCategory maps only the three plain members to LeftStickZone.
        /// </summary>
        public static bool IsLeftStickZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LOW || gb == GamepadButton.BTN_LEFT_THUMBSTICK_MED ||
                   gb == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH || gb.IsLeftStickZoneDirectional();
        }

        /// <summary>
        /// ORs the four left stick per-direction switches. IsAnyNonDirectionalZone subtracts this
        /// set to leave only the plain levels.
        /// </summary>
        public static bool IsLeftStickZoneDirectional(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalLeft() || gb.IsLeftStickZoneDirectionalUp() ||
                   gb.IsLeftStickZoneDirectionalRight() || gb.IsLeftStickZoneDirectionalDown();
        }

        /// <summary>
        /// Left-direction zones of the left stick.
        /// </summary>
        public static bool IsLeftStickZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Up-direction zones of the left stick.
        /// </summary>
        public static bool IsLeftStickZoneDirectionalUp(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_UP => true,
                _ => false
            };
        }

        /// <summary>
        /// Right-direction zones of the left stick.
        /// </summary>
        public static bool IsLeftStickZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_RIGHT => true,
                _ => false
            };
        }

        /// <summary>
        /// Down-direction zones of the left stick.
        /// </summary>
        public static bool IsLeftStickZoneDirectionalDown(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN => true,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_DOWN => true,
                _ => false
            };
        }

        /// <summary>
        /// Right stick counterpart of IsLeftStickZone, with 15 members.
        /// </summary>
        public static bool IsRightStickZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_MED ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH || gb.IsRightStickZoneDirectional();
        }

        /// <summary>
        /// ORs the four right stick per-direction switches.
        /// </summary>
        public static bool IsRightStickZoneDirectional(this GamepadButton gb)
        {
            return gb.IsRightStickZoneDirectionalLeft() || gb.IsRightStickZoneDirectionalUp() ||
                   gb.IsRightStickZoneDirectionalRight() || gb.IsRightStickZoneDirectionalDown();
        }

        /// <summary>
        /// Left-direction zones of the right stick.
        /// </summary>
        public static bool IsRightStickZoneDirectionalLeft(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT => true,
                _ => false
            };
        }

        /// <summary>
        /// Up-direction zones of the right stick.
        /// </summary>
        public static bool IsRightStickZoneDirectionalUp(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP => true,
                _ => false
            };
        }

        /// <summary>
        /// Right-direction zones of the right stick.
        /// </summary>
        public static bool IsRightStickZoneDirectionalRight(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT => true,
                _ => false
            };
        }


        /// <summary>
        /// Down-direction zones of the right stick.
        /// </summary>
        public static bool IsRightStickZoneDirectionalDown(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN => true,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN => true,
                _ => false
            };
        }

        /// <summary>
        /// Reads the level of a zone member by listing every LOW and MED member of the two main
        /// sticks, the third stick, the triggers and gyro tilt (lean zones included). Any member
        /// not listed, zone or not, falls through to Zone.High. For example,
        /// BTN_GYRO_TILT_LEAN_MED_RIGHT matches the second arm and gives Zone.Med, while
        /// BTN_DPAD_UP matches neither arm and gives Zone.High. A new LOW or MED member must be
        /// added here, or it will read as High.
        /// </summary>
        public static Zone ToZone(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW or GamepadButton.BTN_RIGHT_THUMBSTICK_LOW
                    or GamepadButton.BTN_LEFT_TRIGGER_LOW or GamepadButton.BTN_RIGHT_TRIGGER_LOW
                    or GamepadButton.BTN_GYRO_TILT_LOW
                    or GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP or GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN
                    or GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT or GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT
                    or GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP or GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN
                    or GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT or GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT
                    or GamepadButton.BTN_GYRO_TILT_LOW_UP or GamepadButton.BTN_GYRO_TILT_LOW_DOWN
                    or GamepadButton.BTN_GYRO_TILT_LOW_LEFT or GamepadButton.BTN_GYRO_TILT_LOW_RIGHT
                    or GamepadButton.BTN_GYRO_TILT_LEAN_LOW_LEFT or GamepadButton.BTN_GYRO_TILT_LEAN_LOW_RIGHT
                    or GamepadButton.BTN_THUMBSTICK_3_LOW
                    or GamepadButton.BTN_THUMBSTICK_3_LOW_UP
                    or GamepadButton.BTN_THUMBSTICK_3_LOW_DOWN
                    or GamepadButton.BTN_THUMBSTICK_3_LOW_LEFT
                    or GamepadButton.BTN_THUMBSTICK_3_LOW_RIGHT
                    => Zone.Low,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED or GamepadButton.BTN_RIGHT_THUMBSTICK_MED
                    or GamepadButton.BTN_LEFT_TRIGGER_MED or GamepadButton.BTN_RIGHT_TRIGGER_MED
                    or GamepadButton.BTN_GYRO_TILT_MED
                    or GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP or GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN
                    or GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT or GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT
                    or GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP or GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN
                    or GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT or GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT
                    or GamepadButton.BTN_GYRO_TILT_MED_UP or GamepadButton.BTN_GYRO_TILT_MED_DOWN
                    or GamepadButton.BTN_GYRO_TILT_MED_LEFT or GamepadButton.BTN_GYRO_TILT_MED_RIGHT
                    or GamepadButton.BTN_GYRO_TILT_LEAN_MED_LEFT or GamepadButton.BTN_GYRO_TILT_LEAN_MED_RIGHT
                    or GamepadButton.BTN_THUMBSTICK_3_MED
                    or GamepadButton.BTN_THUMBSTICK_3_MED_UP
                    or GamepadButton.BTN_THUMBSTICK_3_MED_DOWN
                    or GamepadButton.BTN_THUMBSTICK_3_MED_LEFT
                    or GamepadButton.BTN_THUMBSTICK_3_MED_RIGHT
                    => Zone.Med,
                _ => Zone.High
            };
        }

        /// <summary>
        /// Cardinal X members of the mouse; the mouse counterpart of IsStickXAxis.
        /// </summary>
        public static bool IsMouseStickXAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_LEFT || gb == GamepadButton.BTN_MOUSE_RIGHT;
        }

        /// <summary>
        /// X members of the two main sticks only. The third stick is excluded here, unlike in
        /// IsAnyXStickDirection.
        /// </summary>
        public static bool IsStickXAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
        }

        /// <summary>
        /// Cardinal Y members of the mouse.
        /// </summary>
        public static bool IsMouseStickYAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_MOUSE_UP || gb == GamepadButton.BTN_MOUSE_DOWN;
        }

        /// <summary>
        /// Y members of the two main sticks only; the third stick is excluded.
        /// </summary>
        public static bool IsStickYAxis(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_UP || gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_UP || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
        }


        /// <summary>
        /// The negative-X half of the two main sticks, one member per stick.
        /// </summary>
        public static bool IsStickXLeft(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;
        }

        /// <summary>
        /// The down half of the Y axis of the two main sticks.
        /// </summary>
        public static bool IsStickYDown(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
        }


        /// <summary>
        /// Mirrors a cardinal direction of a main stick to the opposite direction on the same
        /// stick; for example, BTN_RIGHT_THUMBSTICK_LEFT becomes BTN_RIGHT_THUMBSTICK_RIGHT.
        /// Applying it twice returns the input.
        /// </summary>
        public static GamepadButton RevertStickAxis(this GamepadButton gb)
        {
            // Zones, clicks, third stick members and every other non-stick value are returned
            // unchanged before the switch.
            if (!gb.IsLeftStickDirection() && !gb.IsRightStickDirection())
                return gb;

            // Diagonals pass the guard but have no arm, so they reach the default and come back
            // unchanged.
            return gb switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_UP => GamepadButton.BTN_LEFT_THUMBSTICK_DOWN,
                GamepadButton.BTN_LEFT_THUMBSTICK_DOWN => GamepadButton.BTN_LEFT_THUMBSTICK_UP,
                GamepadButton.BTN_LEFT_THUMBSTICK_LEFT => GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT,
                GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT => GamepadButton.BTN_LEFT_THUMBSTICK_LEFT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP => GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN => GamepadButton.BTN_RIGHT_THUMBSTICK_UP,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT => GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT => GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT,
                _ => gb,
            };
        }

        /// <summary>
        /// The code treats BUTTON_9 as the left stick click, which matches the LeftStickClick
        /// category in GetGamepadButtonCategory.
        /// </summary>
        public static bool IsLeftStickClick(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_9;
        }

        /// <summary>
        /// BUTTON_10 is treated as the right stick click, which matches the RightStickClick
        /// category.
        /// </summary>
        public static bool IsRightStickClick(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_10;
        }

        /// <summary>
        /// Directions and zones of all three sticks. Clicks are excluded, so BUTTON_9 and BUTTON_10
        /// return false here.
        /// </summary>
        public static bool IsAnyStick(this GamepadButton gb)
        {
            return gb.IsLeftStick() || gb.IsRightStick() || gb.IsAdditionalStick();
        }

        /// <summary>
        /// The X members of both main sticks and the third stick. IsStickXAxis is the same test
        /// without the third stick.
        /// </summary>
        public static bool IsAnyXStickDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT ||
                   gb == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || gb == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT ||
                   gb == GamepadButton.BTN_THUMBSTICK_3_LEFT || gb == GamepadButton.BTN_THUMBSTICK_3_RIGHT;
        }

        /// <summary>
        /// X members of both physical trackpads; the combined form of the two
        /// IsPhysicalTrackPadNDirectionX tests.
        /// </summary>
        public static bool IsPhysicalTrackXDirection(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_1_LEFT || gb == GamepadButton.BTN_TRACKPAD_1_RIGHT ||
                   gb == GamepadButton.BTN_TRACKPAD_2_LEFT || gb == GamepadButton.BTN_TRACKPAD_2_RIGHT;
        }

        /// <summary>
        /// Mouse directions plus scroll. Mouse zones are left out here, although IsMouseStick
        /// includes them.
        /// </summary>
        public static bool IsAnyMouseAnalog(this GamepadButton gb)
        {
            return gb.IsMouseDirection() || gb.IsMouseScroll();
        }

        /// <summary>
        /// Eight directions per stick across three sticks; zones are excluded.
        /// </summary>
        public static bool IsAnyStickDirection(this GamepadButton gb)
        {
            return gb.IsLeftStickDirection() || gb.IsRightStickDirection() || gb.IsAdditionalStickDirection();
        }

        /// <summary>
        /// Stick directions plus tilt directions, leans and BTN_TILT_* members; no zones of either
        /// kind.
        /// </summary>
        public static bool IsAnyStickOrGyroTiltDirection(this GamepadButton gb)
        {
            return gb.IsAnyStickDirection() || gb.IsAnyGyroTiltDirection();
        }

        /// <summary>
        /// Directional zones of the sticks, gyro tilt (without leans) and mouse. Trigger zones, the
        /// pressure zones of face buttons, bumpers and D-pad, and trackpad pressure zones have no
        /// direction and never match.
        /// </summary>
        public static bool IsAnyDirectionalZone(this GamepadButton gb)
        {
            return gb.IsAnyLeftDirectionalZone() || gb.IsAnyRightDirectionalZone() || gb.IsAnyUpDirectionalZone() || gb.IsAnyDownDirectionalZone();
        }

        /// <summary>
        /// Left zones from five families. GetDirection checks this group first; the underlying
        /// switches do not share members, so at most one of the four direction groups matches a
        /// given value.
        /// </summary>
        public static bool IsAnyLeftDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalLeft() || gb.IsRightStickZoneDirectionalLeft() || gb.IsAdditionalStickZoneDirectionalLeft() || gb.IsGyroTiltZoneDirectionalLeft() || gb.IsMouseZoneDirectionalLeft();
        }

        /// <summary>
        /// Right zones from the same five families; lean-right zones are excluded.
        /// </summary>
        public static bool IsAnyRightDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalRight() || gb.IsRightStickZoneDirectionalRight() || gb.IsAdditionalStickZoneDirectionalRight() || gb.IsGyroTiltZoneDirectionalRight() || gb.IsMouseZoneDirectionalRight();
        }

        /// <summary>
        /// Up zones from the five families.
        /// </summary>
        public static bool IsAnyUpDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalUp() || gb.IsRightStickZoneDirectionalUp() || gb.IsAdditionalStickZoneDirectionalUp() || gb.IsGyroTiltZoneDirectionalUp() || gb.IsMouseZoneDirectionalUp();
        }

        /// <summary>
        /// Down zones from the five families.
        /// </summary>
        public static bool IsAnyDownDirectionalZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZoneDirectionalDown() || gb.IsRightStickZoneDirectionalDown() || gb.IsAdditionalStickZoneDirectionalDown() || gb.IsGyroTiltZoneDirectionalDown() || gb.IsMouseZoneDirectionalDown();
        }

        /// <summary>
        /// A wrapper kept apart from the four direction groups so that lean zones map to their own
        /// Direction value.
        /// </summary>
        public static bool IsAnyLeanLeftDirectionalZone(this GamepadButton gb)
        {
            return gb.IsGyroTiltLeanZoneDirectionalLeft();
        }

        /// <summary>
        /// The lean-right counterpart of IsAnyLeanLeftDirectionalZone.
        /// </summary>
        public static bool IsAnyLeanRightDirectionalZone(this GamepadButton gb)
        {
            return gb.IsGyroTiltLeanZoneDirectionalRight();
        }

        /// <summary>
        /// The two stick clicks, BUTTON_9 and BUTTON_10.
        /// </summary>
        public static bool IsAnyStickClick(this GamepadButton gb)
        {
            return gb.IsLeftStickClick() || gb.IsRightStickClick();
        }

        /// <summary>
        /// Eight trackpad 1 members tested by equality. Compare
        /// IsPhysicalTrackPad1DigitalDirection, which uses a numeric range over the enum values
        /// instead.
        /// </summary>
        public static bool IsPhysicalTrackPad1Direction(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_1_LEFT || gb == GamepadButton.BTN_TRACKPAD_1_UP ||
                   gb == GamepadButton.BTN_TRACKPAD_1_DOWN || gb == GamepadButton.BTN_TRACKPAD_1_RIGHT ||
                   gb == GamepadButton.BTN_TRACKPAD_1_UP_LEFT || gb == GamepadButton.BTN_TRACKPAD_1_UP_RIGHT ||
                   gb == GamepadButton.BTN_TRACKPAD_1_DOWN_LEFT ||
                   gb == GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT;
        }

        /// <summary>
        /// Cardinal X members of trackpad 1 only.
        /// </summary>
        public static bool IsPhysicalTrackPad1DirectionX(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_1_LEFT || gb == GamepadButton.BTN_TRACKPAD_1_RIGHT;
        }

        /// <summary>
        /// The trackpad 2 counterpart of IsPhysicalTrackPad1Direction.
        /// </summary>
        public static bool IsPhysicalTrackPad2Direction(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_2_LEFT || gb == GamepadButton.BTN_TRACKPAD_2_UP ||
                   gb == GamepadButton.BTN_TRACKPAD_2_DOWN || gb == GamepadButton.BTN_TRACKPAD_2_RIGHT ||
                   gb == GamepadButton.BTN_TRACKPAD_2_UP_LEFT || gb == GamepadButton.BTN_TRACKPAD_2_UP_RIGHT ||
                   gb == GamepadButton.BTN_TRACKPAD_2_DOWN_LEFT ||
                   gb == GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT;
        }

        /// <summary>
        /// Cardinal X members of trackpad 2 only.
        /// </summary>
        public static bool IsPhysicalTrackPad2DirectionX(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_2_LEFT || gb == GamepadButton.BTN_TRACKPAD_2_RIGHT;
        }

        /// <summary>
        /// The eight-member direction sets of both trackpads, tested by equality; tap, click and
        /// pressure members are excluded.
        /// </summary>
        public static bool IsAnyPhysicalTrackPadDirection(this GamepadButton gb)
        {
            return gb.IsPhysicalTrackPad1Direction() || gb.IsPhysicalTrackPad2Direction();
        }

        /// <summary>
        /// Tap members of both trackpads. IsGamepadMappingAvailiable and IsShiftModifierable refuse
        /// them.
        /// </summary>
        public static bool IsAnyPhysicalTrackPadTap(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_TRACKPAD_1_TAP or GamepadButton.BTN_TRACKPAD_2_TAP => true,
                _ => false
            };
        }

        /// <summary>
        /// Click members of both trackpads.
        /// </summary>
        public static bool IsAnyPhysicalTrackPadClick(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_TRACKPAD_1_CLICK or GamepadButton.BTN_TRACKPAD_2_CLICK => true,
                _ => false
            };
        }

        /// <summary>
        /// The three pressure levels of each trackpad. IsAnyZone does not include these members.
        /// </summary>
        public static bool IsAnyPhysicalTrackPadPressureZone(this GamepadButton gb)
        {
            return gb.IsPhysicalTrackPad1PressureZone() || gb.IsPhysicalTrackPad2PressureZone();
        }

        /// <summary>
        /// Pressure levels of trackpad 1. GetZone derives them from the four cardinal trackpad 1
        /// directions.
        /// </summary>
        public static bool IsPhysicalTrackPad1PressureZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_1_PRESSURE_LOW ||
                   gb == GamepadButton.BTN_TRACKPAD_1_PRESSURE_MED ||
                   gb == GamepadButton.BTN_TRACKPAD_1_PRESSURE_HIGH;
        }

        /// <summary>
        /// Pressure levels of trackpad 2.
        /// </summary>
        public static bool IsPhysicalTrackPad2PressureZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRACKPAD_2_PRESSURE_LOW ||
                   gb == GamepadButton.BTN_TRACKPAD_2_PRESSURE_MED ||
                   gb == GamepadButton.BTN_TRACKPAD_2_PRESSURE_HIGH;
        }

        /// <summary>
        /// The four diagonals of the left stick. IsLeftStickDirection also includes them, but the
        /// axis tests do not.
        /// </summary>
        public static bool IsLeftStickDiagonalDirection(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP_RIGHT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_RIGHT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The four diagonals of the right stick.
        /// </summary>
        public static bool IsRightStickDiagonalDirection(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The four diagonals of the third stick.
        /// </summary>
        public static bool IsAdditionalStickDiagonalDirection(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_THUMBSTICK_3_UP_LEFT:
                case GamepadButton.BTN_THUMBSTICK_3_UP_RIGHT:
                case GamepadButton.BTN_THUMBSTICK_3_DOWN_LEFT:
                case GamepadButton.BTN_THUMBSTICK_3_DOWN_RIGHT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The four diagonals of trackpad 1.
        /// </summary>
        public static bool IsPhysicalTrack1DiagonalDirection(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_TRACKPAD_1_UP_LEFT:
                case GamepadButton.BTN_TRACKPAD_1_UP_RIGHT:
                case GamepadButton.BTN_TRACKPAD_1_DOWN_LEFT:
                case GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The four diagonals of trackpad 2.
        /// </summary>
        public static bool IsPhysicalTrack2DiagonalDirection(this GamepadButton gb)
        {
            switch (gb)
            {
                case GamepadButton.BTN_TRACKPAD_2_UP_LEFT:
                case GamepadButton.BTN_TRACKPAD_2_UP_RIGHT:
                case GamepadButton.BTN_TRACKPAD_2_DOWN_LEFT:
                case GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Diagonals of all three sticks.
        /// </summary>
        public static bool IsAnyStickDiagonalDirection(this GamepadButton gb)
        {
            return gb.IsLeftStickDiagonalDirection() || gb.IsRightStickDiagonalDirection() ||
                   gb.IsAdditionalStickDiagonalDirection();
        }

        /// <summary>
        /// Diagonals of both trackpads.
        /// </summary>
        public static bool IsAnyPhysicalTrackDiagonalDirection(this GamepadButton gb)
        {
            return gb.IsPhysicalTrack1DiagonalDirection() || gb.IsPhysicalTrack2DiagonalDirection();
        }

        /// <summary>
        /// Compares underlying enum values, so it matches every member whose value lies from
        /// BTN_TRACKPAD_1_UP through BTN_TRACKPAD_1_DOWN_RIGHT inclusive. Changing those values or
        /// adding members between them changes the result.
        /// </summary>
        public static bool IsPhysicalTrackPad1DigitalDirection(this GamepadButton gb)
        {
            return gb is >= GamepadButton.BTN_TRACKPAD_1_UP and <= GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT;
        }

        /// <summary>
        /// The same range rule for trackpad 2, from BTN_TRACKPAD_2_UP through
        /// BTN_TRACKPAD_2_DOWN_RIGHT.
        /// </summary>
        public static bool IsPhysicalTrackPad2DigitalDirection(this GamepadButton gb)
        {
            return gb is >= GamepadButton.BTN_TRACKPAD_2_UP and <= GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT;
        }

        /// <summary>
        /// The range runs from the first trackpad 1 direction up to its click. TAP is tested by
        /// equality, so it counts whether or not its value falls inside that range.
        /// </summary>
        public static bool IsPhysicalTrackPad1(this GamepadButton gb)
        {
            return gb is >= GamepadButton.BTN_TRACKPAD_1_UP and <= GamepadButton.BTN_TRACKPAD_1_CLICK ||
                gb == GamepadButton.BTN_TRACKPAD_1_TAP;
        }
        /// <summary>
        /// The trackpad 2 counterpart: a range up to the click plus TAP by equality.
        /// IsPressureZonesMappingAvailiable starts from this test through IsAnyPhysicalTrackPad.
        /// </summary>
        public static bool IsPhysicalTrackPad2(this GamepadButton gb)
        {
            return gb is >= GamepadButton.BTN_TRACKPAD_2_UP and <= GamepadButton.BTN_TRACKPAD_2_CLICK ||
                gb == GamepadButton.BTN_TRACKPAD_2_TAP;
        }

        /// <summary>
        /// A range over underlying values from the first one-finger swipe to the last two-finger
        /// swipe. Any member whose value falls in between matches, not just the eight swipes listed
        /// in the swipe tests.
        /// </summary>
        public static bool IsVirtualTouchpadDirection(this GamepadButton gb)
        {
            return gb is >= GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP and <= GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT;
        }

        /// <summary>
        /// One-finger taps and swipes, plus the two-finger multi-tap, zoom and swipes.
        /// </summary>
        public static bool IsAnyVirtualTouchpad(this GamepadButton gb)
        {
            return gb.IsTouchpadAnyOneFinger() || gb.IsTouchpadAnyTwoFingers();
        }

        /// <summary>
        /// Every trackpad 1 or trackpad 2 member, including taps, clicks and pressure zones when
        /// their values fall in range.
        /// </summary>
        public static bool IsAnyPhysicalTrackPad(this GamepadButton gb)
        {
            return gb.IsPhysicalTrackPad1() || gb.IsPhysicalTrackPad2();
        }

        /// <summary>
        /// The range-based direction tests of both trackpads. IsShiftModifierable,
        /// IsAdvancedMappingAvailiable and IsAnyZoneOrDirections use this form instead of the
        /// equality-based one.
        /// </summary>
        public static bool IsAnyPhysicalTrackPadDigitalDirection(this GamepadButton gb)
        {
            return gb.IsPhysicalTrackPad1DigitalDirection() || gb.IsPhysicalTrackPad2DigitalDirection();
        }

        /// <summary>
        /// The virtual set, the physical set and the swipe range. The range adds any member lying
        /// inside it that the listed virtual tests would miss.
        /// </summary>
        public static bool IsAnyTouchpad(this GamepadButton gb)
        {
            return gb.IsAnyVirtualTouchpad() || gb.IsAnyPhysicalTrackPad() || gb.IsVirtualTouchpadDirection();
        }
        
        /// <summary>
        /// The three one-finger tap positions.
        /// </summary>
        public static bool IsTouchpadOneFingerTouch(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_TAP_LEFT ||
                gb == GamepadButton.BTN_TOUCHPAD_TAP_RIGHT ||
                gb == GamepadButton.BTN_TOUCHPAD_TAP_CENTER;
        }
        
        /// <summary>
        /// The single two-finger touch member.
        /// </summary>
        public static bool IsTouchpadTwoFingersTouch(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_MULTI_TAP;
        }

        /// <summary>
        /// The four one-finger swipe directions.
        /// </summary>
        public static bool IsTouchpadOneFingerSwipe(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT;
        }

        /// <summary>
        /// The four two-finger swipe directions.
        /// </summary>
        public static bool IsTouchpadTwoFingersSwipe(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT ||
                gb == GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT;
        }

        /// <summary>
        /// Zoom in and zoom out; IsTouchpadAnyTwoFingers counts them as two-finger gestures.
        /// </summary>
        public static bool IsTouchpadZoom(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TOUCHPAD_ZOOM_IN ||
                gb == GamepadButton.BTN_TOUCHPAD_ZOOM_OUT;
        }

        /// <summary>
        /// One-finger taps plus one-finger swipes, seven members.
        /// </summary>
        public static bool IsTouchpadAnyOneFinger(this GamepadButton gb)
        {
            return gb.IsTouchpadOneFingerTouch() || gb.IsTouchpadOneFingerSwipe();
        }

        /// <summary>
        /// Multi-tap, the two zooms and the four two-finger swipes, seven members.
        /// </summary>
        public static bool IsTouchpadAnyTwoFingers(this GamepadButton gb)
        {
            return gb.IsTouchpadTwoFingersTouch() || gb.IsTouchpadZoom() || gb.IsTouchpadTwoFingersSwipe();
        }

        /// <summary>
        /// All eight swipes, one- and two-finger.
        /// </summary>
        public static bool IsTouchpadSwipe(this GamepadButton gb)
        {
            return gb.IsTouchpadOneFingerSwipe() || gb.IsTouchpadTwoFingersSwipe();
        }

        /// <summary>
        /// The eight swipes plus the two zooms.
        /// </summary>
        public static bool IsTouchpadSwipeOrZoom(this GamepadButton gb)
        {
            return gb.IsTouchpadSwipe() || gb.IsTouchpadZoom();
        }

        /// <summary>
        /// Zones of all three sticks, plain and directional.
        /// </summary>
        public static bool IsAnyStickZone(this GamepadButton gb)
        {
            return gb.IsLeftStickZone() || gb.IsRightStickZone() || gb.IsAdditionalStickZone();
        }

        /// <summary>
        /// Stick, trigger, gyro tilt (leans included), mouse and DS3 pressure zones. Trackpad
        /// pressure zones are not part of this set.
        /// </summary>
        public static bool IsAnyZone(this GamepadButton gb)
        {
            return gb.IsAnyStickZone() || gb.IsAnyTriggerZone() ||
                   gb.IsGyroTiltZone() || gb.IsMouseZone() || gb.IsDS3AnalogZone();
        }

        /// <summary>
        /// Drops both trigger zones and the DS3 pressure zones from IsAnyZone. GetDirection uses
        /// this test to return Direction.All for plain zone levels.
        /// </summary>
        public static bool IsAnyZoneWithoutTriggers(this GamepadButton gb)
        {
            return gb.IsAnyStickZone() || gb.IsGyroTiltZone() || gb.IsMouseZone();
        }

        /// <summary>
        /// For each of five families, keeps only zone members that are not directional, which
        /// leaves the plain LOW, MED and HIGH members. For example, BTN_MOUSE_MED is true and
        /// BTN_MOUSE_MED_UP is false. Lean zones are false, because IsGyroTiltZoneDirectional
        /// contains them. Trigger zones are false, because no trigger family is checked.
        /// </summary>
        public static bool IsAnyNonDirectionalZone(this GamepadButton gb)
        {
            return (gb.IsLeftStickZone() && !gb.IsLeftStickZoneDirectional()) ||
                   (gb.IsRightStickZone() && !gb.IsRightStickZoneDirectional()) ||
                   (gb.IsAdditionalStickZone() && !gb.IsAdditionalStickZoneDirectional()) ||
                   (gb.IsMouseZone() && !gb.IsMouseZoneDirectional()) ||
                   (gb.IsGyroTiltZone() && !gb.IsGyroTiltZoneDirectional());
        }

        /// <summary>
        /// Every zone from IsAnyZone plus stick directions, gyro and BTN_TILT_* directions, leans
        /// and range-based trackpad directions. Mouse directions are not included.
        /// </summary>
        public static bool IsAnyZoneOrDirections(this GamepadButton gb)
        {
            return gb.IsAnyZone() || gb.IsAnyStickDirection() || gb.IsGyroTiltDirection() || gb.IsGyroLean() ||
                   gb.IsTiltDirection() || gb.IsAnyPhysicalTrackPadDigitalDirection();
        }

        /// <summary>
        /// Five members: the plain press, three zones and the full pull. IsAnalog treats all five
        /// as analog through IsAnyTrigger.
        /// </summary>
        public static bool IsLeftTrigger(this GamepadButton gb)
        {
            return gb.IsLeftTriggerPress() || gb.IsLeftTriggerZone() || gb.IsLeftTriggerFullPullPress();
        }

        /// <summary>
        /// The right-trigger counterpart, also five members.
        /// </summary>
        public static bool IsRightTrigger(this GamepadButton gb)
        {
            return gb.IsRightTriggerPress() || gb.IsRightTriggerZone() || gb.IsRightTriggerFullPullPress();
        }

        /// <summary>
        /// Only the plain press. IsAdaptiveTriggerSettingsAvailiable accepts just this member and
        /// its right counterpart.
        /// </summary>
        public static bool IsLeftTriggerPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER;
        }

        public static bool IsRightTriggerPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_TRIGGER;
        }

        /// <summary>
        /// The full-pull member. IsZonesMappingAvailiable excludes it, but GetZone still maps it to
        /// the left trigger zones.
        /// </summary>
        public static bool IsLeftTriggerFullPullPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL;
        }

        public static bool IsRightTriggerFullPullPress(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL;
        }

        /// <summary>
        /// The three left trigger levels. IsAnyZone includes them, but IsAnyZoneWithoutTriggers and
        /// GetDirection ignore them.
        /// </summary>
        public static bool IsLeftTriggerZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_TRIGGER_LOW || gb == GamepadButton.BTN_LEFT_TRIGGER_MED ||
                   gb == GamepadButton.BTN_LEFT_TRIGGER_HIGH;
        }

        /// <summary>
        /// The three right trigger levels.
        /// </summary>
        public static bool IsRightTriggerZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_TRIGGER_LOW || gb == GamepadButton.BTN_RIGHT_TRIGGER_MED ||
                   gb == GamepadButton.BTN_RIGHT_TRIGGER_HIGH;
        }

        /// <summary>
        /// Bumper zones, derived in GetZone from BUTTON_5; part of the left group in
        /// IsLeftDS3AnalogZone.
        /// </summary>
        public static bool IsLeftBumperZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_BUMPER_LOW || gb == GamepadButton.BTN_LEFT_BUMPER_MED ||
                   gb == GamepadButton.BTN_LEFT_BUMPER_HIGH;
        }

        /// <summary>
        /// Bumper zones derived from BUTTON_6; part of the right group in IsRightDS3AnalogZone.
        /// </summary>
        public static bool IsRightBumperZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_RIGHT_BUMPER_LOW || gb == GamepadButton.BTN_RIGHT_BUMPER_MED ||
                   gb == GamepadButton.BTN_RIGHT_BUMPER_HIGH;
        }

        /// <summary>
        /// Cross zones, derived in GetZone from BUTTON_1.
        /// </summary>
        public static bool IsCrossZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_CROSS_LOW || gb == GamepadButton.BTN_CROSS_MED ||
                   gb == GamepadButton.BTN_CROSS_HIGH;
        }

        /// <summary>
        /// Triangle zones, derived in GetZone from BUTTON_4.
        /// </summary>
        public static bool IsTriangleZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_TRIANGLE_LOW || gb == GamepadButton.BTN_TRIANGLE_MED ||
                   gb == GamepadButton.BTN_TRIANGLE_HIGH;
        }

        /// <summary>
        /// Circle zones, derived in GetZone from BUTTON_2.
        /// </summary>
        public static bool IsCircleZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_CIRCLE_LOW || gb == GamepadButton.BTN_CIRCLE_MED ||
                   gb == GamepadButton.BTN_CIRCLE_HIGH;
        }

        /// <summary>
        /// Square zones, derived in GetZone from BUTTON_3.
        /// </summary>
        public static bool IsSquareZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_SQUARE_LOW || gb == GamepadButton.BTN_SQUARE_MED ||
                   gb == GamepadButton.BTN_SQUARE_HIGH;
        }

        /// <summary>
        /// D-pad up zones; the four D-pad zone tests together make IsDPADZone.
        /// </summary>
        public static bool IsDPADUpZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_DPAD_UP_LOW || gb == GamepadButton.BTN_DPAD_UP_MED ||
                   gb == GamepadButton.BTN_DPAD_UP_HIGH;
        }

        public static bool IsDPADDownZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_DPAD_DOWN_LOW || gb == GamepadButton.BTN_DPAD_DOWN_MED ||
                   gb == GamepadButton.BTN_DPAD_DOWN_HIGH;
        }

        public static bool IsDPADRightZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_DPAD_RIGHT_LOW || gb == GamepadButton.BTN_DPAD_RIGHT_MED ||
                   gb == GamepadButton.BTN_DPAD_RIGHT_HIGH;
        }

        public static bool IsDPADLeftZone(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_DPAD_LEFT_LOW || gb == GamepadButton.BTN_DPAD_LEFT_MED ||
                   gb == GamepadButton.BTN_DPAD_LEFT_HIGH;
        }

        /// <summary>
        /// Twelve members: four D-pad directions at three levels each.
        /// </summary>
        public static bool IsDPADZone(this GamepadButton gb)
        {
            return gb.IsDPADUpZone() || gb.IsDPADDownZone() || gb.IsDPADLeftZone() || gb.IsDPADRightZone();
        }

        /// <summary>
        /// The left and right groups together, 15 members each and 30 in all. IsShiftModifierable
        /// refuses every one of them.
        /// </summary>
        public static bool IsDS3AnalogZone(this GamepadButton gb)
        {
            return gb.IsLeftDS3AnalogZone() || gb.IsRightDS3AnalogZone();
        }

        /// <summary>
        /// Bumper zones for BUTTON_5 plus the D-pad zones. This mirrors IsLeftDS3AnalogButton,
        /// which lists BUTTON_5 and the four D-pad buttons.
        /// </summary>
        public static bool IsLeftDS3AnalogZone(this GamepadButton gb)
        {
            return gb.IsLeftBumperZone() || gb.IsDPADZone();
        }

        /// <summary>
        /// The other bumper's zones plus the four face button zone sets, mirroring
        /// IsRightDS3AnalogButton.
        /// </summary>
        public static bool IsRightDS3AnalogZone(this GamepadButton gb)
        {
            return gb.IsRightBumperZone() || gb.IsCrossZone() || gb.IsTriangleZone() || gb.IsCircleZone() ||
                   gb.IsSquareZone();
        }

        /// <summary>
        /// The DS3 pressure zones plus the trigger zones; stick, gyro and mouse zones are excluded.
        /// </summary>
        public static bool IsAnalogZoneButton(this GamepadButton gb)
        {
            return gb.IsRightDS3AnalogZone() || gb.IsLeftDS3AnalogZone() || gb.IsLeftTriggerZone() ||
                   gb.IsRightTriggerZone();
        }

        /// <summary>
        /// BUTTON_5 and the four plain D-pad buttons, the buttons whose zones make up
        /// IsLeftDS3AnalogZone.
        /// </summary>
        public static bool IsLeftDS3AnalogButton(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BUTTON_5 => true,
                GamepadButton.BTN_DPAD_UP => true,
                GamepadButton.BTN_DPAD_DOWN => true,
                GamepadButton.BTN_DPAD_LEFT => true,
                GamepadButton.BTN_DPAD_RIGHT => true,
                _ => false
            };
        }

        /// <summary>
        /// The ten buttons that GetZone can turn into DS3 pressure zones, without the zones
        /// themselves.
        /// </summary>
        public static bool IsDS3AnalogButton(this GamepadButton gb)
        {
            return gb.IsRightDS3AnalogButton() || gb.IsLeftDS3AnalogButton();
        }

        /// <summary>
        /// Adds the 30 zone members to the ten buttons from IsDS3AnalogButton.
        /// </summary>
        public static bool IsDS3AnalogButtonWithZones(this GamepadButton gb)
        {
            return gb.IsRightDS3AnalogButton() || gb.IsLeftDS3AnalogButton() || gb.IsDS3AnalogZone();
        }

        /// <summary>
        /// BUTTON_6 plus the four face buttons BUTTON_1 to BUTTON_4.
        /// </summary>
        public static bool IsRightDS3AnalogButton(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_6 || gb == GamepadButton.BUTTON_1
                                                || gb == GamepadButton.BUTTON_4 || gb == GamepadButton.BUTTON_2 ||
                   gb == GamepadButton.BUTTON_3;
        }

        /// <summary>
        /// The two plain trigger presses, without zones or full pulls.
        /// </summary>
        public static bool IsAnyTriggerPress(this GamepadButton gb)
        {
            return gb.IsLeftTriggerPress() || gb.IsRightTriggerPress();
        }

        /// <summary>
        /// The two full-pull members.
        /// </summary>
        public static bool IsAnyTriggerFullPullPress(this GamepadButton gb)
        {
            return gb.IsLeftTriggerFullPullPress() || gb.IsRightTriggerFullPullPress();
        }

        /// <summary>
        /// All ten trigger members: plain press, three zones and full pull on each side.
        /// </summary>
        public static bool IsAnyTrigger(this GamepadButton gb)
        {
            return gb.IsLeftTrigger() || gb.IsRightTrigger();
        }

        /// <summary>
        /// The six trigger zone members.
        /// </summary>
        public static bool IsAnyTriggerZone(this GamepadButton gb)
        {
            return gb.IsLeftTriggerZone() || gb.IsRightTriggerZone();
        }

        /// <summary>
        /// The four paddles, which GetGamepadButtonCategory maps to Paddles.
        /// </summary>
        public static bool IsAnyPaddle(this GamepadButton gb)
        {
            return gb == GamepadButton.BTN_LEFT_LOWER_PADDLE || gb == GamepadButton.BTN_LEFT_UPPER_PADDLE ||
                   gb == GamepadButton.BTN_RIGHT_LOWER_PADDLE || gb == GamepadButton.BTN_RIGHT_UPPER_PADDLE;
        }

        /// <summary>
        /// The code treats BUTTON_5 and BUTTON_6 as bumpers, consistent with GetZone mapping them
        /// to the bumper zones.
        /// </summary>
        public static bool IsAnyBumper(this GamepadButton gb)
        {
            return gb == GamepadButton.BUTTON_5 || gb == GamepadButton.BUTTON_6;
        }

        /// <summary>
        /// The exact complement of IsAnalog. Empty and placeholder members, leans, gyro tilt zones,
        /// mouse zones, trackpad and touchpad members therefore all count as digital.
        /// </summary>
        public static bool IsDigital(this GamepadButton gb)
        {
            return !gb.IsAnalog();
        }

        /// <summary>
        /// Stick directions and zones, mouse directions, scroll, gyro tilt and BTN_TILT_*
        /// directions, and all ten trigger members. Leans and gyro tilt zones are not included.
        /// </summary>
        public static bool IsAnalog(this GamepadButton gb)
        {
            return gb.IsAnyStick() || gb.IsMouseDirection() || gb.IsMouseScroll() || gb.IsGyroTiltDirection() ||
                   gb.IsTiltDirection() || gb.IsAnyTrigger();
        }

        /// <summary>
        /// Refuses any stick member, mouse direction or zone, scroll, gyro or BTN_TILT_* direction,
        /// lean, and trackpad tap. Gyro tilt zones, trigger zones, DS3 zones and trackpad
        /// directions pass, because none of these tests cover them.
        /// </summary>
        public static bool IsGamepadMappingAvailiable(this GamepadButton gb)
        {
            return !gb.IsAnyStick() &&
                   !gb.IsMouseStick() &&
                   !gb.IsMouseScroll() &&
                   !gb.IsAnyGyroTiltDirection() &&
                   !gb.IsAnyPhysicalTrackPadTap();
        }

        /// <summary>
        /// Stricter than IsGamepadMappingAvailiable. It also refuses trigger zones, every gyro tilt
        /// zone, range-based trackpad directions and the DS3 pressure zones. Plain trigger presses,
        /// full pulls and paddles pass.
        /// </summary>
        public static bool IsShiftModifierable(this GamepadButton gb)
        {
            return !gb.IsAnyStick()
                   && !gb.IsAnyTriggerZone()
                   && !gb.IsMouseStick()
                   && !gb.IsMouseScroll()
                   && !gb.IsGyroTilt()
                   && !gb.IsAnyPhysicalTrackPadDigitalDirection()
                   && !gb.IsAnyPhysicalTrackPadTap()
                   && !gb.IsDS3AnalogZone();
        }

        /// <summary>
        /// Refuses only the four mouse directions; mouse zones and scroll are accepted.
        /// </summary>
        public static bool IsKeyComboMappingAvailiable(this GamepadButton gb)
        {
            return !gb.IsMouseDirection();
        }

        /// <summary>
        /// Accepts any stick member, mouse direction, any gyro tilt member including zones, and
        /// range-based trackpad directions. Mouse zones and scroll are not accepted.
        /// </summary>
        public static bool IsAdvancedMappingAvailiable(this GamepadButton gb)
        {
            return gb.IsAnyStick()
                   || gb.IsMouseDirection()
                   || gb.IsGyroTilt()
                   || gb.IsAnyPhysicalTrackPadDigitalDirection();
        }

        /// <summary>
        /// Decides whether a button may be split into zones for a given controller type; a null
        /// controllerType skips both type checks.
        /// </summary>
        public static bool IsZonesMappingAvailiable(this GamepadButton gb, ControllerTypeEnum? controllerType)
        {
            // For controller types matched by either of the two checks called here, any trigger
            // member is refused before the general rule runs.
            if (controllerType.HasValue &&
                (controllerType.Value.IsHoriFightingCommanderOctaAnySonySvg() || controllerType.Value.IsHoriFightingCommanderOctaXboxSvg()))
            {
                if (gb.IsAnyTrigger())
                {
                    return false;
                }
            }

            // Any trigger member except the full pulls is accepted, trigger zones included.
            // Bumpers, face buttons and the D-pad are accepted only when controllerType equals the
            // single enum member compared here. A null controllerType makes that lifted comparison
            // false. For example, BTN_LEFT_TRIGGER with null gives true,
            // BTN_LEFT_TRIGGER_FULL_PULL gives false, and BUTTON_1 gives true only for that one
            // type.
            return (gb.IsAnyTrigger() && !gb.IsAnyTriggerFullPullPress()) || (controllerType == ControllerTypeEnum.SonyDualshock3 && (gb.IsAnyBumper() || gb.IsDiamond() || gb.IsDPAD()));
        }

        /// <summary>
        /// Only trackpad members, including taps, clicks and pressure zones, can qualify, and only
        /// when controllerType equals the single enum member compared on the next line. A null type
        /// compares unequal and gives false.
        /// </summary>
        public static bool IsPressureZonesMappingAvailiable(this GamepadButton gb, ControllerTypeEnum? controllerType)
        {
            if (gb.IsAnyPhysicalTrackPad())
            {
                return controllerType == ControllerTypeEnum.SteamDeck;
            }

            return false;
        }

        /// <summary>
        /// Picks the LOW zone member for a zone-capable button, then moves forward in the enum by
        /// the numeric value of zone.
        /// </summary>
        public static GamepadButton GetZone(this GamepadButton gb, Zone zone)
        {
            // The starting value for inputs that have no case below. The offset is still added to
            // it, so such an input yields BTN_CONNECT shifted by zone rather than an error.
            var zonedResult = GamepadButton.BTN_CONNECT;

            switch (gb)
            {
                // The plain press and the full pull share one zone set.
                case GamepadButton.BTN_LEFT_TRIGGER:
                case GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL:
                    zonedResult = GamepadButton.BTN_LEFT_TRIGGER_LOW;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                case GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL:
                    zonedResult = GamepadButton.BTN_RIGHT_TRIGGER_LOW;
                    break;
                // BUTTON_5 and BUTTON_6 map to the bumper zones, matching IsAnyBumper.
                case GamepadButton.BUTTON_5:
                    zonedResult = GamepadButton.BTN_LEFT_BUMPER_LOW;
                    break;
                case GamepadButton.BUTTON_6:
                    zonedResult = GamepadButton.BTN_RIGHT_BUMPER_LOW;
                    break;
                // The four face buttons map to the cross, circle, square and triangle zones,
                // matching the pairs in IsRightDS3AnalogZone.
                case GamepadButton.BUTTON_1:
                    zonedResult = GamepadButton.BTN_CROSS_LOW;
                    break;
                case GamepadButton.BUTTON_2:
                    zonedResult = GamepadButton.BTN_CIRCLE_LOW;
                    break;
                case GamepadButton.BUTTON_3:
                    zonedResult = GamepadButton.BTN_SQUARE_LOW;
                    break;
                case GamepadButton.BUTTON_4:
                    zonedResult = GamepadButton.BTN_TRIANGLE_LOW;
                    break;
                // Each plain D-pad direction maps to its own zone set.
                case GamepadButton.BTN_DPAD_DOWN:
                    zonedResult = GamepadButton.BTN_DPAD_DOWN_LOW;
                    break;
                case GamepadButton.BTN_DPAD_UP:
                    zonedResult = GamepadButton.BTN_DPAD_UP_LOW;
                    break;
                case GamepadButton.BTN_DPAD_RIGHT:
                    zonedResult = GamepadButton.BTN_DPAD_RIGHT_LOW;
                    break;
                case GamepadButton.BTN_DPAD_LEFT:
                    zonedResult = GamepadButton.BTN_DPAD_LEFT_LOW;
                    break;
                // Only the four cardinal trackpad directions get pressure zones; diagonals, tap
                // and click take no case.
                case GamepadButton.BTN_TRACKPAD_1_UP:
                case GamepadButton.BTN_TRACKPAD_1_DOWN:
                case GamepadButton.BTN_TRACKPAD_1_LEFT:
                case GamepadButton.BTN_TRACKPAD_1_RIGHT:
                    zonedResult = GamepadButton.BTN_TRACKPAD_1_PRESSURE_LOW;
                    break;
                case GamepadButton.BTN_TRACKPAD_2_UP:
                case GamepadButton.BTN_TRACKPAD_2_DOWN:
                case GamepadButton.BTN_TRACKPAD_2_LEFT:
                case GamepadButton.BTN_TRACKPAD_2_RIGHT:
                    zonedResult = GamepadButton.BTN_TRACKPAD_2_PRESSURE_LOW;
                    break;
            }

            // Adds (int)zone to the underlying value. The result is the intended member only if
            // each family's LOW, MED and HIGH members are consecutive in that order and Zone's
            // values are the matching offsets. For example, if zone converts to 0, BUTTON_2
            // returns BTN_CIRCLE_LOW itself.
            zonedResult += (int) zone;

            return zonedResult;
        }

        /// <summary>
        /// Requires a plain trigger press; zones and full pulls do not qualify.
        /// </summary>
        public static bool IsAdaptiveTriggerSettingsAvailiable(this GamepadButton gb,
            ControllerTypeEnum? controllerType)
        {
            // The null check comes first, so controllerType.Value is read only when a value
            // exists; reading it on null would throw InvalidOperationException.
            return gb.IsAnyTriggerPress() && controllerType != null && controllerType.Value.IsAnySonyDualSense();
        }

        /// <summary>
        /// Maps each of the eight right stick directions to the third stick member at the same
        /// position, diagonals included. Zones, clicks and every other input return BTN_CONNECT,
        /// which callers must check for.
        /// </summary>
        public static GamepadButton ConvertRightStickDirectionToAdditionalStick(this GamepadButton gb)
        {
            return gb switch
            {
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN => GamepadButton.BTN_THUMBSTICK_3_DOWN,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP => GamepadButton.BTN_THUMBSTICK_3_UP,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT => GamepadButton.BTN_THUMBSTICK_3_LEFT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT => GamepadButton.BTN_THUMBSTICK_3_RIGHT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT => GamepadButton.BTN_THUMBSTICK_3_DOWN_LEFT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT => GamepadButton.BTN_THUMBSTICK_3_DOWN_RIGHT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT => GamepadButton.BTN_THUMBSTICK_3_UP_LEFT,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT => GamepadButton.BTN_THUMBSTICK_3_UP_RIGHT,
                _ => GamepadButton.BTN_CONNECT,
            };
        }

        /// <summary>
        /// Maps a limited set of members to a GamepadButtonCategory. Many members end in None,
        /// either through explicit cases or the default: stick diagonals, directional zones, full
        /// pulls, BTN_TILT_* members, gyro directional and lean zones, and all trackpad and
        /// touchpad members.
        /// </summary>
        public static GamepadButtonCategory GetGamepadButtonCategory(this GamepadButton gb)
        {
            switch (gb)
            {
                // BTN_CONNECT, which other methods here return for inputs they do not handle, is
                // mapped explicitly to None.
                case GamepadButton.BTN_CONNECT:
                    return GamepadButtonCategory.None;
                case GamepadButton.BUTTON_1:
                case GamepadButton.BUTTON_2:
                case GamepadButton.BUTTON_3:
                case GamepadButton.BUTTON_4:
                case GamepadButton.BUTTON_5:
                case GamepadButton.BUTTON_6:
                case GamepadButton.BUTTON_7:
                case GamepadButton.BUTTON_8:
                    return GamepadButtonCategory.Button;
                // The two stick clicks get categories of their own instead of Button, matching
                // IsLeftStickClick and IsRightStickClick.
                case GamepadButton.BUTTON_9:
                    return GamepadButtonCategory.LeftStickClick;
                case GamepadButton.BUTTON_10:
                    return GamepadButtonCategory.RightStickClick;
                // BUTTON_11 to BUTTON_27 are listed only to return None, the same result the
                // default would give.
                case GamepadButton.BUTTON_11:
                case GamepadButton.BUTTON_12:
                case GamepadButton.BUTTON_13:
                case GamepadButton.BUTTON_14:
                case GamepadButton.BUTTON_15:
                case GamepadButton.BUTTON_16:
                case GamepadButton.BUTTON_17:
                case GamepadButton.BUTTON_18:
                case GamepadButton.BUTTON_19:
                case GamepadButton.BUTTON_20:
                case GamepadButton.BUTTON_21:
                case GamepadButton.BUTTON_22:
                case GamepadButton.BUTTON_23:
                case GamepadButton.BUTTON_24:
                case GamepadButton.BUTTON_25:
                case GamepadButton.BUTTON_26:
                case GamepadButton.BUTTON_27:
                    return GamepadButtonCategory.None;
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                    return GamepadButtonCategory.Paddles;
                case GamepadButton.BTN_DPAD_UP:
                case GamepadButton.BTN_DPAD_DOWN:
                case GamepadButton.BTN_DPAD_LEFT:
                case GamepadButton.BTN_DPAD_RIGHT:
                    return GamepadButtonCategory.Dpad;
                // Only the plain stick levels map to the zone categories; directional stick zones
                // fall to the default.
                case GamepadButton.BTN_LEFT_THUMBSTICK_LOW:
                case GamepadButton.BTN_LEFT_THUMBSTICK_MED:
                case GamepadButton.BTN_LEFT_THUMBSTICK_HIGH:
                    return GamepadButtonCategory.LeftStickZone;
                // Only cardinal directions map to the direction categories; diagonals fall to the
                // default.
                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                    return GamepadButtonCategory.LeftStickDirection;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LOW:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_MED:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH:
                    return GamepadButtonCategory.RightStickZone;
                case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                    return GamepadButtonCategory.RightStickDirection;
                // The plain press gets the Click category; the full pull has no case and becomes
                // None through the default.
                case GamepadButton.BTN_LEFT_TRIGGER:
                    return GamepadButtonCategory.LeftTriggerClick;
                case GamepadButton.BTN_LEFT_TRIGGER_LOW:
                case GamepadButton.BTN_LEFT_TRIGGER_MED:
                case GamepadButton.BTN_LEFT_TRIGGER_HIGH:
                    return GamepadButtonCategory.LeftTriggerZone;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    return GamepadButtonCategory.RightTriggerClick;
                case GamepadButton.BTN_RIGHT_TRIGGER_LOW:
                case GamepadButton.BTN_RIGHT_TRIGGER_MED:
                case GamepadButton.BTN_RIGHT_TRIGGER_HIGH:
                    return GamepadButtonCategory.RightTriggerZone;
                // The analog trigger members and all listed mouse members map explicitly to None.
                case GamepadButton.BTN_LEFT_TRIGGER_ANALOG:
                case GamepadButton.BTN_RIGHT_TRIGGER_ANALOG:
                case GamepadButton.BTN_MOUSE_LOW:
                case GamepadButton.BTN_MOUSE_MED:
                case GamepadButton.BTN_MOUSE_HIGH:
                case GamepadButton.BTN_MOUSE_UP:
                case GamepadButton.BTN_MOUSE_DOWN:
                case GamepadButton.BTN_MOUSE_LEFT:
                case GamepadButton.BTN_MOUSE_RIGHT:
                    return GamepadButtonCategory.None;
                // Gyro tilt directions and the two leans share one category. The BTN_TILT_* family
                // is not listed and falls to None.
                case GamepadButton.BTN_GYRO_TILT_UP:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_RIGHT:
                case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
                case GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT:
                    return GamepadButtonCategory.GyroTiltDirection;
                // Only the plain tilt levels map here; directional and lean tilt zones fall to the
                // default.
                case GamepadButton.BTN_GYRO_TILT_LOW:
                case GamepadButton.BTN_GYRO_TILT_MED:
                case GamepadButton.BTN_GYRO_TILT_HIGH:
                    return GamepadButtonCategory.GyroTiltDirectionZone;
                // The third stick mirrors the main sticks: plain levels map to
                // AdditionalStickZone, cardinal directions to AdditionalStickDirection, and
                // diagonals fall to the default.
                case GamepadButton.BTN_THUMBSTICK_3_LOW:
                case GamepadButton.BTN_THUMBSTICK_3_MED:
                case GamepadButton.BTN_THUMBSTICK_3_HIGH:
                    return GamepadButtonCategory.AdditionalStickZone;
                case GamepadButton.BTN_THUMBSTICK_3_UP:
                case GamepadButton.BTN_THUMBSTICK_3_DOWN:
                case GamepadButton.BTN_THUMBSTICK_3_LEFT:
                case GamepadButton.BTN_THUMBSTICK_3_RIGHT:
                    return GamepadButtonCategory.AdditionalStickDirection;
                default:
                    return GamepadButtonCategory.None;
            }
        }

        /// <summary>
        /// Returns the direction a zone member points in, Direction.All for plain zone levels, or
        /// null for anything else. The order of the checks decides which result wins when a member
        /// appears in more than one set.
        /// </summary>
        public static Direction? GetDirection(this GamepadButton gb)
        {
            // The first four checks cover directional zones of the sticks, gyro tilt (without
            // leans) and the mouse. The switches behind them do not share members, so their
            // relative order does not change the result.
            if (gb.IsAnyLeftDirectionalZone())
            {
                return Direction.Left;
            }

            if (gb.IsAnyRightDirectionalZone())
            {
                return Direction.Right;
            }

            if (gb.IsAnyUpDirectionalZone())
            {
                return Direction.Up;
            }

            if (gb.IsAnyDownDirectionalZone())
            {
                return Direction.Down;
            }

            // Lean zones reach this point because the four groups above exclude them. This check
            // must stay before IsAnyZoneWithoutTriggers, which also matches lean zones and would
            // return All. For example, BTN_GYRO_TILT_LEAN_MED_LEFT returns LeanLeft.
            if (gb.IsAnyLeanLeftDirectionalZone())
            {
                return Direction.LeanLeft;
            }

            if (gb.IsAnyLeanRightDirectionalZone())
            {
                return Direction.LeanRight;
            }

            // Plain LOW, MED and HIGH members of the sticks, gyro tilt and mouse arrive here. For
            // example, BTN_LEFT_THUMBSTICK_MED returns All.
            if (gb.IsAnyZoneWithoutTriggers())
            {
                return Direction.All;
            }

            // Trigger zones, DS3 pressure zones, trackpad pressure zones and all non-zone buttons
            // such as BTN_LEFT_TRIGGER_MED or BUTTON_1 give null.
            return null;
        }

        /// <summary>
        /// Left-side membership: left stick members and click, every gyro tilt direction and tilt
        /// zone, the D-pad, all five left trigger members, the two left paddles, and BUTTON_5,
        /// BUTTON_7 and BUTTON_12. The gyro members also satisfy the right-side test, so they
        /// belong to both sides.
        /// </summary>
        public static bool IsJoyConLeftContainsButton(this GamepadButton gb)
        {
            if (gb.IsLeftStick() || gb.IsLeftStickClick() || gb.IsAnyGyroTiltDirection() || gb.IsGyroTiltZone() ||
                gb.IsDPAD() || gb.IsLeftTrigger() || gb == GamepadButton.BTN_LEFT_UPPER_PADDLE ||
                gb == GamepadButton.BTN_LEFT_LOWER_PADDLE || gb == GamepadButton.BUTTON_5 || gb == GamepadButton.BUTTON_7
                || gb == GamepadButton.BUTTON_12)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Right-side membership: right stick members and click, the same gyro members as the left
        /// side, the four face buttons, all five right trigger members, the two right paddles, and
        /// BUTTON_6, BUTTON_8 and BUTTON_11. The third stick, mouse, trackpad and touchpad members
        /// belong to neither side.
        /// </summary>
        public static bool IsJoyConRightContainsButton(this GamepadButton gb)
        {
            if (gb.IsRightStick() || gb.IsRightStickClick() || gb.IsAnyGyroTiltDirection() || gb.IsGyroTiltZone() ||
                gb.IsDiamond() || gb.IsRightTrigger() || gb == GamepadButton.BTN_RIGHT_UPPER_PADDLE ||
                gb == GamepadButton.BTN_RIGHT_LOWER_PADDLE || gb == GamepadButton.BUTTON_6 || gb == GamepadButton.BUTTON_8
                || gb == GamepadButton.BUTTON_11)
            {
                return true;
            }

            return false;
        }
    }
}
