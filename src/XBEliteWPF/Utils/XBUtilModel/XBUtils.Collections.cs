using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Wrappers;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// Members for the binding model's collections, groups and masks.
    /// </summary>
    public static partial class XBUtils
    {
        #region Config data

        /// <summary>
        /// A config with the first gamepad, keyboard and mouse and the main layer only. The
        /// licence gates features in the compiler, so free users get the same data.
        /// </summary>
        public static ConfigData CreateConfigData(bool isFreeUser)
        {
            var configData = new ConfigData();
            configData.FindSubConfigGamepad(0, true);
            configData.FindSubConfigKeyboard(0, true);
            configData.FindSubConfigMouse(0, true);
            return configData;
        }

        /// <summary>
        /// Copies the virtual mouse and keyboard output settings of one device to another.
        /// </summary>
        public static void CopyVirtualSettings(MainXBBindingCollection from, MainXBBindingCollection to)
        {
            to.MouseSensitivity = from.MouseSensitivity;
            to.MouseDeflection = from.MouseDeflection;
            to.MouseAcceleration = from.MouseAcceleration;
            to.WheelDeflection = from.WheelDeflection;
            to.VirtualKeyboardRepeatRate = from.VirtualKeyboardRepeatRate;
            to.VirtualKeyboardRepeatValue = from.VirtualKeyboardRepeatValue;
        }

        /// <summary>
        /// A stick keeps its default hardware remap when each direction still points to itself.
        /// </summary>
        public static bool IsStickDirectionDefaultHwRemap(this BaseDirectionalGroup group, Stick stick)
        {
            return group.LeftDirectionValue.RemapedTo.Button == group.LeftDirection
                   && group.UpDirectionValue.RemapedTo.Button == group.UpDirection
                   && group.RightDirectionValue.RemapedTo.Button == group.RightDirection
                   && group.DownDirectionValue.RemapedTo.Button == group.DownDirection;
        }

        #endregion

        #region Trigger zones

        /// <summary>
        /// Entries 6 to 11 of the 18 zone values are the trigger zones. Old configs keep them on
        /// the 0..1023 scale, which is 32 times coarser (30 becomes 960).
        /// </summary>
        private const int TriggerZoneMultiplier = 32;

        public static void ConvertTriggerThresholdsToNewRange(ref ushort[] thresholds)
        {
            for (int i = 6; i <= 11; i++)
            {
                thresholds[i] = (ushort)(thresholds[i] * TriggerZoneMultiplier);
            }
        }

        public static void ConvertTriggerThresholdsToOldRange(ref ushort[] thresholds)
        {
            for (int i = 6; i <= 11; i++)
            {
                thresholds[i] = (ushort)(thresholds[i] / TriggerZoneMultiplier);
            }
        }

        #endregion

        #region Deflection curves

        /// <summary>
        /// Fills a curve from two points: points 0 and 1 take the first, points 2 and 3 the second,
        /// on both axes.
        /// </summary>
        private static void SetTwoPointCurve(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, ushort travel1, ushort value1, ushort travel2, ushort value2)
        {
            for (int i = 0; i < 4; i++)
            {
                ushort travel = i < 2 ? travel1 : travel2;
                ushort value = i < 2 ? value1 : value2;
                deflection.HorizontalPoint[i].TravelDistance = travel;
                deflection.HorizontalPoint[i].NewValue = value;
                deflection.VerticalPoint[i].TravelDistance = travel;
                deflection.VerticalPoint[i].NewValue = value;
            }
        }

        private static bool IsTwoPointCurve(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection, ushort travel1, ushort value1, ushort travel2, ushort value2)
        {
            var expected = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
            SetTwoPointCurve(ref expected, travel1, value1, travel2, value2);
            for (int i = 0; i < 4; i++)
            {
                if (deflection.HorizontalPoint[i].TravelDistance != expected.HorizontalPoint[i].TravelDistance
                    || deflection.HorizontalPoint[i].NewValue != expected.HorizontalPoint[i].NewValue
                    || deflection.VerticalPoint[i].TravelDistance != expected.VerticalPoint[i].TravelDistance
                    || deflection.VerticalPoint[i].NewValue != expected.VerticalPoint[i].NewValue)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stick default: travel 8190 gives 8195, travel 24575 gives 24575.
        /// </summary>
        public static void SetStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            SetTwoPointCurve(ref deflection, 8190, 8195, 24575, 24575);

        public static bool IsStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            IsTwoPointCurve(ref deflection, 8190, 8195, 24575, 24575);

        /// <summary>
        /// Gyro default doubles the input: 8000 gives 16000, 16384 gives 32768.
        /// </summary>
        public static void SetGyroCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            SetTwoPointCurve(ref deflection, 8000, 16000, 16384, 32768);

        public static bool IsGyroCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            IsTwoPointCurve(ref deflection, 8000, 16000, 16384, 32768);

        /// <summary>
        /// Trackpad default: 8190 gives 9584, 28000 gives 32768.
        /// </summary>
        public static void SetPhysicalTrackPadCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            SetTwoPointCurve(ref deflection, 8190, 9584, 28000, 32768);

        public static bool IsPhysicalTrackPadCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection) =>
            IsTwoPointCurve(ref deflection, 8190, 9584, 28000, 32768);

        /// <summary>
        /// A custom curve uses four distinct points on an axis; a plain curve repeats point 0 as
        /// point 1 and point 2 as point 3.
        /// </summary>
        public static bool IsStickCurveDeflectionCustom(this ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflection)
        {
            JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[][] axes = { deflection.HorizontalPoint, deflection.VerticalPoint };
            return axes.Any(p => p[0].TravelDistance != p[1].TravelDistance || p[0].NewValue != p[1].NewValue
                                 || p[2].TravelDistance != p[3].TravelDistance || p[2].NewValue != p[3].NewValue);
        }

        /// <summary>
        /// Points missing from the binding keep the values already in the target.
        /// </summary>
        public static void CopyStickDeflectionFromBinding(JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE from, ref JALRALIA_GAMEPAD_STICK_DEFLECTION to)
        {
            if (from == null)
                return;

            for (int i = 0; i < 4; i++)
            {
                if (from.HorizontalPoint[i] != null)
                {
                    to.HorizontalPoint[i].TravelDistance = from.HorizontalPoint[i].TravelDistance;
                    to.HorizontalPoint[i].NewValue = from.HorizontalPoint[i].NewValue;
                }
                if (from.VerticalPoint[i] != null)
                {
                    to.VerticalPoint[i].TravelDistance = from.VerticalPoint[i].TravelDistance;
                    to.VerticalPoint[i].NewValue = from.VerticalPoint[i].NewValue;
                }
            }
        }

        public static void CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION from, ref JALRALIA_GAMEPAD_STICK_DEFLECTION to)
        {
            for (int i = 0; i < 4; i++)
            {
                to.HorizontalPoint[i] = from.HorizontalPoint[i];
                to.VerticalPoint[i] = from.VerticalPoint[i];
            }
        }

        #endregion

        #region Masks

        /// <summary>
        /// The three lists come from resolving each condition to a controller; they are usable
        /// only when they line up and every condition found a known controller.
        /// </summary>
        public static bool IsMaskItemConditionsValid(IReadOnlyCollection<MaskItemCondition> maskItemConditions,
            List<ControllerTypeEnum> controllerTypes, List<int> controllerBitmasks)
        {
            return maskItemConditions != null && controllerTypes != null && controllerBitmasks != null
                   && maskItemConditions.Count == controllerTypes.Count && maskItemConditions.Count == controllerBitmasks.Count
                   && controllerTypes.All(x => x != ControllerTypeEnum.Unknown) && controllerBitmasks.All(x => x != 0);
        }

        private static MaskItemConditionCollection ConvertHotkeyToMaskItemConditionCollection(List<AssociatedControllerButton> hotkey, byte controllerFamilyIndex)
        {
            var conditions = new MaskItemConditionCollection((MaskItem)null);
            int i = 0;
            foreach (AssociatedControllerButton button in hotkey.Where(x => x?.IsSet == true).Take(MaskItemConditionCollection.MaxConditions))
            {
                MaskItemCondition condition = conditions[i++];
                condition.ControllerFamilyIndex = controllerFamilyIndex;
                if (button.IsGamepad)
                {
                    condition.ControllerFamily = ControllerFamily.Gamepad;
                    condition.GamepadButton = button.GamepadButton;
                }
                else
                {
                    condition.ControllerFamily = button.KeyScanCode.IsMouse ? ControllerFamily.Mouse : ControllerFamily.Keyboard;
                    condition.KeyScanCode = button.KeyScanCode;
                }
            }

            conditions.RecalculateBitMask();
            return conditions;
        }

        /// <summary>
        /// One condition collection per non-empty hotkey; slot hotkeys match on any device, so the
        /// family index stays 0.
        /// </summary>
        public static IEnumerable<MaskItemConditionCollection> ConvertSlotHotkeyToMaskItemConditionCollectionList(ref List<List<AssociatedControllerButton>> hotkeys)
        {
            return hotkeys.Where(x => x != null && x.Any(b => b?.IsSet == true))
                          .Select(x => ConvertHotkeyToMaskItemConditionCollection(x, 0)).ToList();
        }

        /// <summary>
        /// Like the slot hotkeys, but bound to the device at controllerFamilyIndex of its family.
        /// </summary>
        public static IEnumerable<MaskItemConditionCollection> ConvertOverlayHotkeyToMaskItemConditionCollectionList(byte controllerFamilyIndex,
            ref List<List<AssociatedControllerButton>> hotkeys)
        {
            return hotkeys.Where(x => x != null && x.Any(b => b?.IsSet == true))
                          .Select(x => ConvertHotkeyToMaskItemConditionCollection(x, controllerFamilyIndex)).ToList();
        }

        #endregion

        #region Shift colours

        /// <summary>
        /// The shift's colour from the LED colour table, which repeats past its end.
        /// </summary>
        public static Brush GetBrushForShiftIndex(int shiftIndex)
        {
            int count = LedConstants.ColorCollection.Count;
            return new SolidColorBrush(LedConstants.ColorCollection[((shiftIndex % count) + count) % count]);
        }

        /// <summary>
        /// Blank placeholder: the shift icons are not part of this library.
        /// </summary>
        public static Drawing GetDrawingShiftIndex(int shiftIndex)
        {
            return new DrawingGroup();
        }

        #endregion
    }
}
