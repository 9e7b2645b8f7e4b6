using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.MacroCompilers;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace XBEliteWPF.Utils.XBUtilModel
{
    /// <summary>
    /// Helpers shared by the binding model, the config readers and writers and the compiler.
    /// This piece holds the members the compiler calls.
    /// </summary>
    public static partial class XBUtils
    {
        #region Compiler: byte lists

        /// <summary>
        /// Number of bytes in the count entries of list from index start on: the offset a jump
        /// or a length field needs when the macro is kept as a list of emitted commands.
        /// </summary>
        public static int GetListRangeElementsTotalSize(ref List<byte[]> list, int start, int count)
        {
            int total = 0;
            for (int i = start; i < start + count && i < list.Count; i++)
            {
                total += list[i]?.Length ?? 0;
            }

            return total;
        }

        #endregion

        #region Compiler: driver gamepad buttons

        /// <summary>
        /// The button that sits at the driver's remap-table index for this controller type: the
        /// inverse of MacroCompiler.GetGamepadButtonIndex with onlyHardware set. Buttons are
        /// tried in the order of the description table, so the first one that lands on the index
        /// wins. Null when no button of this controller type uses the index. The controller id is
        /// not needed for the lookup, the index table depends on the type alone.
        /// </summary>
        public static GamepadButtonDescription GetGamepadButton(JALRALIA_GAMEPAD_BUTTON button, ControllerTypeEnum controllerType,
            bool isTiltMode = false, bool anyEngineControllerType = false, ulong controllerId = 0)
        {
            foreach (GamepadButtonDescription description in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
            {
                if (MacroCompiler.GetGamepadButtonIndex(description.Button, controllerType, isTiltMode, true, anyEngineControllerType) == (int)button)
                {
                    return description;
                }
            }

            return null;
        }

        /// <summary>
        /// Text for a remap-table index of this controller type: the name of the button at that
        /// index, else "button N" with the one-based index that the enum's names use.
        /// </summary>
        public static string GetGamepadButtonDescription(JALRALIA_GAMEPAD_BUTTON button, ControllerTypeEnum controllerType)
        {
            GamepadButtonDescription description = GetGamepadButton(button, controllerType, false, false, 0ul);
            if (description != null)
            {
                string name = GetGamepadButtonDescription(description.Button);
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }

            return "button " + ((int)button + 1);
        }

        #endregion

        #region Compiler: macro statistics

        /// <summary>
        /// Adds one compiled binding to the statistics: each activator's layer jump by its kind,
        /// and each activator macro by its length (steps) under its input kind (keyboard and
        /// mouse, gamepad, or both) and its play mode, plus the longest macro per activator type.
        /// </summary>
        public static void PopulateMacroInfo(ref MacroInfo macroInfo, XBBinding binding)
        {
            if (macroInfo == null || binding?.ActivatorXBBindingDictionary == null)
            {
                return;
            }

            foreach (ActivatorXBBinding activator in binding.ActivatorXBBindingDictionary.Values)
            {
                if (activator == null)
                {
                    continue;
                }

                if (activator.IsJumpToShiftPresent)
                {
                    switch (activator.GetCurrentShiftType())
                    {
                        case ActivatorShiftType.Toggle:
                            macroInfo.JumpToShiftToggle++;
                            break;
                        case ActivatorShiftType.Hold:
                            macroInfo.JumpToShiftHold++;
                            break;
                        default:
                            macroInfo.JumpToShiftCustom++;
                            break;
                    }
                }

                if (!activator.IsMacroMapping)
                {
                    continue;
                }

                var sequence = activator.MacroSequence;
                int length = sequence.Count;
                bool hasKeys = sequence.Any(x => x.IsKeyBinding);
                bool hasGamepad = sequence.Any(x => x.IsGamepadBinding || x.IsGamepadStick || x.IsGamepadStickCompensation || x.IsTouchSwipe || x.IsTouchZoom);

                // MacroTypes holds KM, Xbox360 and Mixed in that order.
                MacroInfo.MacroTypeInfo typeInfo = macroInfo.MacroTypes[hasKeys && hasGamepad ? 2 : (hasGamepad ? 1 : 0)];
                if (activator.IsToggle)
                {
                    typeInfo.MaxToggleLength = Math.Max(typeInfo.MaxToggleLength, length);
                }
                else if (activator.IsTurbo)
                {
                    typeInfo.MaxTurboLength = Math.Max(typeInfo.MaxTurboLength, length);
                }
                else if (sequence.RepeatCount > 1)
                {
                    typeInfo.MaxRepeatLength = Math.Max(typeInfo.MaxRepeatLength, length);
                }
                else if (sequence.IsOnetime)
                {
                    typeInfo.MaxOnetimeLength = Math.Max(typeInfo.MaxOnetimeLength, length);
                }
                else
                {
                    typeInfo.MaxHoldUntilReleaseLength = Math.Max(typeInfo.MaxHoldUntilReleaseLength, length);
                }

                macroInfo.LongMacroAmount++;

                switch (activator.ActivatorType)
                {
                    case ActivatorType.Long:
                        macroInfo.LongActivatorMaxLength = Math.Max(macroInfo.LongActivatorMaxLength, length);
                        break;
                    case ActivatorType.Double:
                        macroInfo.DoubleActivatorMaxLength = Math.Max(macroInfo.DoubleActivatorMaxLength, length);
                        break;
                    case ActivatorType.Triple:
                        macroInfo.TripleActivatorMaxLength = Math.Max(macroInfo.TripleActivatorMaxLength, length);
                        break;
                    case ActivatorType.Start:
                        macroInfo.StartActivatorMaxLength = Math.Max(macroInfo.StartActivatorMaxLength, length);
                        break;
                    case ActivatorType.Release:
                        macroInfo.ReleaseActivatorMaxLength = Math.Max(macroInfo.ReleaseActivatorMaxLength, length);
                        break;
                }
            }
        }

        #endregion
    }
}
