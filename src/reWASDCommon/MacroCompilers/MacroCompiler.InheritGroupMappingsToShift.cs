/*
 * Copies main-layer virtual stick, virtual mouse and virtual touchpad mappings into one shift
 * layer when that layer leaves the matching control group free to inherit them.
 * InheritGroupMappingsToShift goes through up to eleven cases in a fixed order: left stick, right
 * stick, additional stick, gyro or tilt as a stick, gyro as a mouse, and then each touchpad as a
 * stick, as a mouse and as a touchpad. For each stick or gyro case it reads the main group's
 * binding, builds press and release macro bytes, reserves a virtual global analog button and
 * appends the macros. Each touchpad case instead hands the main group to a dedicated compiler.
 * Every case shares macroCounter, currentMacroIndex, currentVirtualGlobalButtonIndex,
 * slotMacroList and controllerProfile by ref, so the case order sets the numbering of the macros
 * it produces, and the first failing append or compile returns false.
 */
using System.Collections.Generic;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Auxiliary routines

        /// <summary>
        /// Returns true when every case either compiled or was skipped, and false as soon as one
        /// append or helper compile fails. Macros that earlier cases already appended to
        /// slotMacroList or controllerProfile are not rolled back on a false return. shiftIndex
        /// indexes ShiftXBBindingCollections from zero, but every layer argument passed on is
        /// shiftIndex + 1, so shiftIndex 0 compiles for layer 1. gyroIndex, computed below, is a
        /// one-bit mask of controllerIndex: index 0 gives 1 and index 3 gives 8. It is passed to
        /// the stick, gyro and virtual button calls in this method.
        /// </summary>
        private static bool InheritGroupMappingsToShift(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, MainXBBindingCollection bindingCollection, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref uint macroCounter, int shiftIndex, ref bool needAdvancedMappingFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, LicenseData licenseData, bool controllerGyroPresent, Performance performance, string traceWriteTag)
        {
            // ########### TILT MODE
            bool IsSpecialControllerGyroTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;

            // ########### GYRO INDEX

            ushort gyroIndex = (ushort)(1 << controllerIndex);

            // ########### FLYDIGI APEX 2

            bool isFlydigiApex2AdditionalStick = ControllerTypeExtensions.IsFlydigiApex2(controllerType) && bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;

            // ########### TOUCHPADS AT TWO PERFORMANCE TEMPLATE

            bool touchpad1AtHighPerformanceTemplate = false;
            // Both flags start false and are passed by ref to each touchpad helper for the same
            // pad in turn: virtual stick, then virtual mouse, then virtual touchpad. Whatever an
            // earlier helper call leaves in a flag is therefore what the next call receives. This
            // method only passes the flags on and never reads them itself.
            bool touchpad2AtHighPerformanceTemplate = false;

            // ########### PRESETS FOR SHIFTS

            bool leftStickDiagonalDirections = bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsDiagonalDirections;
            // Diagonal-direction settings come from the shift layer's own groups, not from the
            // main layer. A shift group with diagonal directions blocks inheritance for that
            // stick.
            bool rightStickDiagonalDirections = bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsDiagonalDirections;
            // The additional stick has no SNES override below, so its shift diagonal setting
            // always applies.
            bool additionalStickDiagonalDirections = bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsDiagonalDirections;

            // On SNES controller types the left and right stick cases ignore the shift layer's
            // diagonal setting. Inheritance for those two sticks is then decided by the
            // virtual-mapping and unmapped checks alone.
            if (ControllerTypeExtensions.IsSNES(controllerType))
            {
                // Only these local copies change; the shift groups' own IsDiagonalDirections
                // values stay as they are.
                leftStickDiagonalDirections = false;
                rightStickDiagonalDirections = false;
            }

            // 1) VIRTUAL LSTICK

            // If having mapping at Shift then not try to inherit!
           
            if (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick)
            {
                // The outer condition requires the main group to be bound to a virtual left or
                // right stick. Inheritance then also needs the shift group to have no diagonal
                // directions, no virtual mapping on any direction and no unmapped mark. Otherwise
                // the shift layer keeps what it defines and nothing is compiled for this stick.
                if (!leftStickDiagonalDirections && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsUnmapped)
                {
                    // Compile leftstick as virtual lstick with directional mappings
                    bool isCompileAsRelativeAxis = !(bindingCollection.LeftStickDirectionalGroupMacroCounter == -1);
                    // isCompileAsRelativeAxis is true whenever the main layer recorded a macro
                    // counter for this group, meaning any value other than -1. When it is true,
                    // the virtual button lookup below gets 50 instead of shiftIndex + 1, and
                    // AddCustomMacrosToList gets 8 instead of 0 in the matching position. The
                    // blank deflection struct is passed by ref into the next call.
                    BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                    // The deflection preparation receives both the shift group and the main group.
                    // The mouse cases further down instead pass only the main group to
                    // PrepareDirectionalGroupDeflection. needAdvancedMappingFeature is passed by
                    // ref and is never reset in this method.
                    List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup, bindingCollection.LeftStickDirectionalGroup, ref leftStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false, true);

                    // VIRTUAL DIRECTION
                    bool lsVirtualLeftStickRight = false;
                    // Each flag marks a mirrored axis. Both start false, which means the main
                    // group's Left direction drives the target stick's left and its Up drives up.
                    bool lsVirtualLeftStickDown = false;
                    // The defaults target the virtual left stick's X and Y commands. The checks
                    // below switch either axis to the right stick when the main group's direction
                    // is mapped there.
                    byte virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                    byte virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;

                    // Only SingleActivator.MappedKey is inspected. If the main Left direction is
                    // mapped to GamepadButtonRightStickRight, the X command becomes the right
                    // stick X axis and lsVirtualLeftStickRight becomes true. If it is mapped to
                    // GamepadButtonLeftStickLeft, none of the three branches matches and the
                    // defaults stay.
                    if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                    {
                        lsVirtualLeftStickRight = true;
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
                    {
                        // Mapping Left onto the right stick's left direction moves X to the right
                        // stick without mirroring it.
                        virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis;
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                    {
                        virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis;
                        lsVirtualLeftStickRight = true;
                    }

                    // The Y axis is decided apart from X, so X and Y can target different sticks.
                    // For example, Left mapped to GamepadButtonRightStickLeft with Up mapped to
                    // GamepadButtonLeftStickDown gives right stick X with left stick Y, and only
                    // the down flag is set.
                    if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                    {
                        lsVirtualLeftStickDown = true;
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                    {
                        // Routing Up to GamepadButtonRightStickUp switches only the Y command; the
                        // down flag stays false.
                        virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis_y;
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                    {
                        virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis_y;
                        lsVirtualLeftStickDown = true;
                    }

                   
                    // Each routed axis command becomes a global and a local value through the two
                    // lookup helpers. X and Y are looked up independently, so each follows
                    // whichever stick its axis was routed to.
                    byte leftStickXCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                    byte leftStickXCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                    byte leftStickYCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);
                    byte leftStickYCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);

                    // The press macro reads the physical left stick through m_get_left_stick and
                    // writes the routed axis commands. It also receives the deflection points by
                    // ref, the main group's Rotation and the layer number shiftIndex + 1. The
                    // release macro uses the same commands and values, and both arrays must be
                    // non-null before anything is appended.
                    byte[] leftStickPressMacroBytes = VirtualStickPress(controllerType, gyroIndex, REWASD_MACRO_COMMAND.m_get_left_stick, virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, ref deflectionPointsForVirtualStick, lsVirtualLeftStickRight, lsVirtualLeftStickDown, 5, performance, (byte)(shiftIndex + 1), 0, 0, isCompileAsRelativeAxis, bindingCollection.LeftStickDirectionalGroup.Rotation);
                    byte[] leftStickReleaseMacroBytes = VirtualStickRelease(virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, 5);

                    // A null press or release array skips this case quietly, and the method moves
                    // on to the next one. Only a failed append below counts as an error.
                    if (leftStickPressMacroBytes != null && leftStickReleaseMacroBytes != null)
                    {
                        // The shift counter is written before the button lookup and the append. It
                        // therefore holds macroCounter as it stood going into
                        // AddCustomMacrosToList, and it stays written even if the lookup yields no
                        // usable button.
                        bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroupMacroCounter = (int)macroCounter;

                        // The stick cases pass this local constant as the trace tag. Only the
                        // touchpad helpers further down receive the method's traceWriteTag
                        // parameter.
                        const string traceWriteTagHere = "";
                        // The button is requested for the LeftStick slot under gyroIndex. It gets
                        // 50 when the main group already had a macro and the layer number
                        // otherwise. currentVirtualGlobalButtonIndex is passed by ref, so this
                        // request shares its position with every other button request in the
                        // method.
                        VirtualGlobalAnalogButton virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.LeftStick, (isCompileAsRelativeAxis ? (byte)50 : (byte)(shiftIndex + 1)), true);

                        // A null or invalid button means no macro is appended for this case, and
                        // the method does not return false.
                        if (virtualGlobalButtonVirtualStick != null && virtualGlobalButtonVirtualStick.IsValid())
                        {
                            // The flag index handed to the macro list is the button's index plus
                            // one, so VirtualGlobalButtonIndex 4 becomes 5.
                            ushort buttonFlagIndex = (ushort)(virtualGlobalButtonVirtualStick.VirtualGlobalButtonIndex + 1);
                            // The press and release bytes are appended for layer shiftIndex + 1
                            // and tied to m_call_virtual_analog_button_by_index with the flag
                            // index above. A false result is the only failure in this case, and it
                            // ends the whole method while earlier appends stay in place.
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1, ref leftStickPressMacroBytes, ref leftStickReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonFlagIndex, 0, 0, 0, 0, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_call_virtual_analog_button_by_index, 0, (isCompileAsRelativeAxis ? (byte)8 : (byte)0), 0, false, traceWriteTagHere))
                            {
                                // All five append failures in this method write this same message
                                // text.
                                Tracer.TraceWrite("InheritGroupMappingsToShift: TotalMacroSizeError!", false);
                                return false;
                            }
                        }
                    }
                }
            }

            // 2) VIRTUAL RSTICK
            if (!ControllerTypeExtensions.IsAnySteam(controllerType))
            {
                // The right stick case is skipped entirely for any Steam controller type.
                // Otherwise it repeats the left stick logic with the right stick as the physical
                // source.
                if (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick)
                {
                    if (!rightStickDiagonalDirections && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsUnmapped)
                    {
                        // If having mapping at Shift then not try to inherit!
                        // Compile rightstick as virtual rstick with directional mappings
                        bool isCompileAsRelativeAxis = !(bindingCollection.RightStickDirectionalGroupMacroCounter == -1);
                        // As for the left stick, a main-layer counter other than -1 selects
                        // relative-axis compilation, which switches the button lookup value to 50
                        // and the append value to 8.
                        BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION rightStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup, bindingCollection.RightStickDirectionalGroup, ref rightStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false, true);

                        // VIRTUAL DIRECTION
                        bool rsVirtualLeftStickRight = false;
                        bool rsVirtualLeftStickDown = false;

                        // The defaults target the virtual right stick here. A Left direction
                        // mapped to GamepadButtonRightStickRight only sets the mirror flag, while
                        // mappings onto the left stick switch the axis command to the left stick.
                        byte virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis;
                        byte virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis_y;

                        if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                        {
                            rsVirtualLeftStickRight = true;
                        }
                        else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                        {
                            // Mapping Left to GamepadButtonLeftStickLeft routes X to the left
                            // stick without mirroring. GamepadButtonLeftStickRight routes X there
                            // and also mirrors it.
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                        }
                        else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                        {
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                            rsVirtualLeftStickRight = true;
                        }

                        // The Y routing works the same way: down on the right stick only mirrors,
                        // and up or down on the left stick switches the Y command, with down also
                        // mirroring.
                        if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                        {
                            rsVirtualLeftStickDown = true;
                        }
                        else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                        }
                        else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                            rsVirtualLeftStickDown = true;
                        }
            

                        // These locals keep their leftStick names, but in this case they hold the
                        // values for the routed right stick axes.
                        byte leftStickXCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickXCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickYCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);
                        byte leftStickYCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);

                        // The physical source here is m_get_right_stick, with 6 rather than 5 as
                        // the numeric argument. isFlydigiApex2AdditionalStick is passed last and
                        // is true only on an Apex 2 whose main additional stick group is in native
                        // mode.
                        byte[] leftStickPressMacroBytes = VirtualStickPress(controllerType, gyroIndex, REWASD_MACRO_COMMAND.m_get_right_stick, virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, ref deflectionPointsForVirtualStick, rsVirtualLeftStickRight, rsVirtualLeftStickDown, 6, performance, (byte)(shiftIndex + 1), 0, 0, isCompileAsRelativeAxis, bindingCollection.RightStickDirectionalGroup.Rotation, false, isFlydigiApex2AdditionalStick);
                        byte[] leftStickReleaseMacroBytes = VirtualStickRelease(virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, 6);
                        if (leftStickPressMacroBytes != null && leftStickReleaseMacroBytes != null)
                        {
                            // As in the left stick case, the counter is recorded before the button
                            // lookup. The button is requested for the RightStick slot.
                            bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroupMacroCounter = (int)macroCounter;
                            const string traceWriteTagHere = "";
                            VirtualGlobalAnalogButton virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.RightStick, (isCompileAsRelativeAxis ? (byte)50 : (byte)(shiftIndex + 1)), true);
                            if (virtualGlobalButtonVirtualStick != null && virtualGlobalButtonVirtualStick.IsValid())
                            {
                                ushort buttonFlagIndex = (ushort)(virtualGlobalButtonVirtualStick.VirtualGlobalButtonIndex + 1);
                                // This append matches the left stick one: it passes 8 instead of 0
                                // when the main right stick group had a macro, and a false result
                                // ends the method.
                                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1, ref leftStickPressMacroBytes, ref leftStickReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonFlagIndex, 0, 0, 0, 0, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_call_virtual_analog_button_by_index, 0, (isCompileAsRelativeAxis ? (byte)8 : (byte)0), 0, false, traceWriteTagHere))
                                {
                                    Tracer.TraceWrite("InheritGroupMappingsToShift: TotalMacroSizeError!", false);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // This case runs for Flydigi controller types, except when
            // isFlydigiApex2AdditionalStick is true, which happens only for an Apex 2 whose
            // additional stick group is in native mode.
            if (ControllerTypeExtensions.IsFlydigi(controllerType) && !isFlydigiApex2AdditionalStick)
            {
                // 3) VIRTUAL ADDITIONAL STICK
                if (bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick)
                {
                    // This check uses the shift layer's diagonal setting for the additional stick,
                    // which the SNES override never clears.
                    if (!additionalStickDiagonalDirections && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsUnmapped)
                    {
                        // If having mapping at Shift then not try to inherit!
                        // Compile additional stick as virtual stick with directional mappings
                        bool isCompileAsRelativeAxis = !(bindingCollection.AdditionalStickDirectionalGroupMacroCounter == -1);
                        BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION additionalStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup, bindingCollection.AdditionalStickDirectionalGroup, ref additionalStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false, true);

                        // VIRTUAL DIRECTION
                        bool asLeftStickRight = false;
                        bool asLeftStickDown = false;

                        // The defaults and routing branches match the right stick case, but they
                        // are keyed on the main additional stick group's own Left and Up mappings.
                        byte virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis;
                        byte virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis_y;

                        if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                        {
                            asLeftStickRight = true;
                        }
                        else if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                        {
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                        }
                        else if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                        {
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                            asLeftStickRight = true;
                        }

                        if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                        {
                            asLeftStickDown = true;
                        }
                        else if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                        }
                        else if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                            asLeftStickDown = true;
                        }
                        // These four values follow the routed commands. When no branch matches,
                        // they are the right stick X and Y values.
                        byte leftStickXCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickXCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickYCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);
                        byte leftStickYCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);

                        // The source command is m_get_trigger, and an extra true argument follows
                        // Rotation. The numeric argument is 6, as for the right stick.
                        byte[] leftStickPressMacroBytes = VirtualStickPress(controllerType, gyroIndex, REWASD_MACRO_COMMAND.m_get_trigger, virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, ref deflectionPointsForVirtualStick, asLeftStickRight, asLeftStickDown, 6, performance, (byte)(shiftIndex + 1), 0, 0, isCompileAsRelativeAxis, bindingCollection.AdditionalStickDirectionalGroup.Rotation, true);
                        byte[] leftStickReleaseMacroBytes = VirtualStickRelease(virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, 6);
                        if (leftStickPressMacroBytes != null && leftStickReleaseMacroBytes != null)
                        {
                            // The counter is written to
                            // AdditionalStickDirectionalGroupMacroCounter before the lookup, and
                            // the button is requested for the AdditionalStick slot.
                            bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroupMacroCounter = (int)macroCounter;

                            const string traceWriteTagHere = "";
                            VirtualGlobalAnalogButton virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.AdditionalStick, (isCompileAsRelativeAxis ? (byte)50 : (byte)(shiftIndex + 1)), true);
                            if (virtualGlobalButtonVirtualStick != null && virtualGlobalButtonVirtualStick.IsValid())
                            {
                                ushort buttonFlagIndex = (ushort)(virtualGlobalButtonVirtualStick.VirtualGlobalButtonIndex + 1);
                                // A false result here ends the method, as in the two stick cases
                                // before it.
                                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1, ref leftStickPressMacroBytes, ref leftStickReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonFlagIndex, 0, 0, 0, 0, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_call_virtual_analog_button_by_index, 0, (isCompileAsRelativeAxis ? (byte)8 : (byte)0), 0, false, traceWriteTagHere))
                                {
                                    Tracer.TraceWrite("InheritGroupMappingsToShift: TotalMacroSizeError!", false);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // GYRO AND TILT
            if (controllerGyroPresent && bindingCollection.GyroTiltDirectionalGroupMacroCounter != -1)
            {
                // 4) VIRTUAL GYRO / TILT
                if (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualRightStick)
                {
                    // This case needs a reported gyro and a main-layer gyro/tilt counter other
                    // than -1, and the main group must be bound to a virtual stick. There is no
                    // diagonal check and no relative-axis switch: the button lookup always uses
                    // the layer number, and the append passes 0 where the stick cases may pass 8.
                    if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsUnmapped)
                    {
                        // If having mapping at Shift then not try to inherit!
                        // Compile gyro as virtual lstick or rstick with directional mappings
                        BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        // The deflection preparation is the shift-plus-main variant used by the
                        // sticks, but its first boolean argument is true here.
                        List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup, bindingCollection.GyroTiltDirectionalGroup, ref leftStickDeflection, licenseData, ref needAdvancedMappingFeature, true, false, true);

                        // VIRTUAL DIRECTION
                        bool lsVirtualLeftStickRight = false;
                        bool lsVirtualLeftStickDown = false;
                        // The defaults target the virtual right stick, as in the right stick case.
                        byte virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis;
                        byte virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_right_stick_axis_y;

                        // A Left direction mapped to GamepadButtonRightStickRight only mirrors X,
                        // while mappings onto the left stick move the X command there.
                        if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                        {
                            lsVirtualLeftStickRight = true;
                        }
                        else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                        {
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                        }
                        else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                        {
                            virtualStickLeftCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis;
                            lsVirtualLeftStickRight = true;
                        }

                        if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                        {
                            lsVirtualLeftStickDown = true;
                        }
                        else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                        }
                        else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                        {
                            virtualStickUpCommand = (byte)REWASD_MACRO_COMMAND.m_set_left_stick_axis_y;
                            lsVirtualLeftStickDown = true;
                        }
                        // As in the stick cases, the X and Y lookups follow whichever stick each
                        // gyro axis was routed to.
                        byte leftStickXCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickXCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickLeftCommand);
                        byte leftStickYCommandGlobalButton = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);
                        byte leftStickYCommandLocalButton = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)virtualStickUpCommand);

                        // The press and release bytes come from the gyro/tilt helpers rather than
                        // VirtualStickPress. These helpers receive
                        // IsSpecialControllerGyroTiltMode, read from the main group's IsTiltMode
                        // at the top of the method, and the press helper also receives the main
                        // gyro/tilt group.
                        byte[] leftStickPressMacroBytes = GyroTiltVirtualStickRelativePress(IsSpecialControllerGyroTiltMode, gyroIndex, bindingCollection.GyroTiltDirectionalGroup, virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton, ref deflectionPointsForVirtualStick, lsVirtualLeftStickRight, lsVirtualLeftStickDown, performance, (byte)(shiftIndex + 1));
                        byte[] leftStickReleaseMacroBytes = GyroTiltVirtualStickRelativeRelease(IsSpecialControllerGyroTiltMode, virtualStickLeftCommand, virtualStickUpCommand, leftStickXCommandGlobalButton, leftStickXCommandLocalButton, leftStickYCommandGlobalButton, leftStickYCommandLocalButton);
                        if (leftStickPressMacroBytes != null && leftStickReleaseMacroBytes != null)
                        {
                            VirtualGlobalAnalogButton virtualGlobalButtonVirtualStick;

                            // Tilt mode reserves the Tilt virtual button slot, and otherwise the
                            // Gyro slot is used. Both requests pass the layer number.
                            if (IsSpecialControllerGyroTiltMode)
                            {
                                virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.Tilt, (byte)(shiftIndex + 1), true);
                            }
                            else
                            {
                                virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.Gyro, (byte)(shiftIndex + 1), true);
                            }

                            if (virtualGlobalButtonVirtualStick != null && virtualGlobalButtonVirtualStick.IsValid())
                            {
                                ushort buttonFlagIndex = (ushort)(virtualGlobalButtonVirtualStick.VirtualGlobalButtonIndex + 1);
                                // The shift counter is written only after a valid button is found.
                                // A failed lookup therefore leaves
                                // GyroTiltDirectionalGroupMacroCounter unchanged, which differs
                                // from the stick cases.
                                bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;
                                const string traceWriteTagHere = "";
                                // The same append pattern follows, with 0 always in the position
                                // where the stick cases may pass 8.
                                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1, ref leftStickPressMacroBytes, ref leftStickReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonFlagIndex, 0, 0, 0, 0, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_call_virtual_analog_button_by_index, 0, 0, 0, false, traceWriteTagHere))
                                {
                                    Tracer.TraceWrite("InheritGroupMappingsToShift: TotalMacroSizeError!", false);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            //MOUSE GYRO

            if (controllerGyroPresent && !IsSpecialControllerGyroTiltMode && bindingCollection.GyroTiltDirectionalGroupMacroCounter != -1 && bindingCollection.GyroTiltDirectionalGroup.IsBoundToAnyInvertedMouse)
            {
                // 5) VIRTUAL GYRO TO MOUSE
                // If having mapping at Shift then not try to inherit!
                // Compile gyro as virtual mouse cursor and position with directional mappings
                if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsUnmapped)
                {
                    // This case is reached only when a gyro is present, tilt mode is off, the main
                    // counter is recorded and the main gyro group is bound to an inverted mouse.
                    // The shift group must also have no virtual mapping and must not be unmapped.
                    // Both axes start from the collection-wide MouseSensitivity.
                    byte virtualMouseSensitivityX = (byte)bindingCollection.MouseSensitivity;
                    byte virtualMouseSensitivityY = (byte)bindingCollection.MouseSensitivity;
                    // Smoothing always comes from the main gyro group, whether or not that group
                    // uses the global sensitivity.
                    byte virtualMouseSmoothing = (byte)bindingCollection.GyroTiltDirectionalGroup.MouseSmoothing;

                    if (!bindingCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                    {
                        // When the group does not use the global sensitivity, the helper receives
                        // the global value and the group and overwrites X and Y by ref.
                        GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.GyroTiltDirectionalGroup, ref virtualMouseSensitivityX, ref virtualMouseSensitivityY);
                    }

                    BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                    List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = new List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                    // The deflection here comes from the main gyro group alone through
                    // PrepareDirectionalGroupDeflection, not from the shift-aware variant. The
                    // first boolean argument is true.
                    deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflection(controllerType, bindingCollection.GyroTiltDirectionalGroup, ref leftStickDeflection, licenseData, ref needAdvancedMappingFeature, true, false);

                    // VIRTUAL DIRECTION
                    bool lsVirtualLeftStickRight = false;
                    bool lsVirtualLeftStickDown = false;

                    // The mirror flags are set when the main Left direction maps to MouseXRight or
                    // Up maps to MouseYUp. Any other mapping leaves both flags false.
                    if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseXRight)
                    {
                        lsVirtualLeftStickRight = true;
                    }
                    
                    if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseYUp)
                    {
                        lsVirtualLeftStickDown = true;
                    }
                   

                    // GyroVirtualMouse receives the sensitivities and smoothing resolved above,
                    // the deflection points and the layer number.
                    byte[] leftStickPressMacroBytes = GyroVirtualMouse(gyroIndex, ref deflectionPointsForVirtualStick, lsVirtualLeftStickRight, lsVirtualLeftStickDown, virtualMouseSensitivityX, virtualMouseSensitivityY, virtualMouseSmoothing, performance, (byte)(shiftIndex + 1));
                    // The release array holds one zero byte. It is never null, so the check below
                    // depends only on the press bytes.
                    byte[] leftStickReleaseMacroBytes = new byte[1];
                    if (leftStickPressMacroBytes != null && leftStickReleaseMacroBytes != null)
                    {
                        // The Gyro slot is requested here. If both gyro cases append, this later
                        // counter write is the one that remains on the shift group.
                        VirtualGlobalAnalogButton virtualGlobalButtonVirtualStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, gyroIndex, VirtualGlobalAnalogButtonEnum.Gyro, (byte)(shiftIndex + 1), true);

                        if (virtualGlobalButtonVirtualStick != null && virtualGlobalButtonVirtualStick.IsValid())
                        {
                            ushort buttonFlagIndex = (ushort)(virtualGlobalButtonVirtualStick.VirtualGlobalButtonIndex + 1);
                            // As in the gyro stick case, the counter is written only once a valid
                            // button is available.
                            bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;
                            const string traceWriteTagHere = "";
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1, ref leftStickPressMacroBytes, ref leftStickReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonFlagIndex, 0, 0, 0, 0, 0, 0, 0, (byte)REWASD_MACRO_COMMAND.m_call_virtual_analog_button_by_index, 0, 0, 0, false, traceWriteTagHere))
                            {
                                Tracer.TraceWrite("InheritGroupMappingsToShift: TotalMacroSizeError!", false);
                                return false;
                            }
                        }
                    }
                }
            }
            // Touchpad 1
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && bindingCollection.LeftTouchpadDirectionalGroupMacroCounter != -1)
            {
                // 6) VIRTUAL TOUCHPAD 1
                if (bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualRightStick)
                {
                    // The outer condition checks the shift group's IsAnalogModeVirtualStickAllowed
                    // for this controller type, together with the main layer's
                    // LeftTouchpadDirectionalGroupMacroCounter and the main group's virtual stick
                    // binding. Here the shift group must also be in TouchpadAnalogMode, in
                    // addition to the usual no-virtual-mapping and not-unmapped checks.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsUnmapped)
                    {
                        // If having mapping at Shift then not try to inherit!
                        // Compile touchpad as virtual stick with directional mappings
                        BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        // The deflection points, the inherit flag and the main Touchpad1 group go
                        // to CompileBaseAnalogGroupToVirtualStickOrFlickStick. That helper
                        // receives the shared counters and lists and does its own append. This
                        // method only traces and returns false if the helper fails.
                        List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup, bindingCollection.Touchpad1DirectionalGroup, ref leftStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false, true);
                        // The inherit flag is computed from the layer number and both the main and
                        // the shift touchpad groups, then passed straight to the compiler.
                        bool touchpad1InheritVirtualStick = IsSteamTrackpadInheritVirtualStickFromMainToShift(shiftIndex+1, bindingCollection.Touchpad1DirectionalGroup, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup);
                        if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.Touchpad1DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref deflectionPointsForVirtualStick, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1AtHighPerformanceTemplate, performance, traceWriteTag, touchpad1InheritVirtualStick, isFlydigiApex2AdditionalStick))
                        {
                            // A false result from the helper ends the method. Whether anything was
                            // appended before the failure is decided inside the helper.
                            Tracer.TraceWrite("InheritGroupMappingsToShift: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                            return false;
                        }
                    }
                }
            }

            // Touchpad 2
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && bindingCollection.RightTouchpadDirectionalGroupMacroCounter != -1)
            {
                // 7) VIRTUAL TOUCHPAD 2
                if (bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualRightStick)
                {
                    // Touchpad 2 repeats the touchpad 1 stick case with the right touchpad counter
                    // and the Touchpad2 groups. It shares touchpad2AtHighPerformanceTemplate with
                    // its later mouse and touchpad cases.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsUnmapped)
                    {
                        // If having mapping at Shift then not try to inherit!
                        // Compile touchpad as virtual stick with directional mappings
                        BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION rightStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup, bindingCollection.Touchpad2DirectionalGroup, ref rightStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false, true);
                        // Touchpad 2's inherit flag is computed the same way, from the main and
                        // shift Touchpad2 groups.
                        bool touchpad2InheritVirtualStick = IsSteamTrackpadInheritVirtualStickFromMainToShift(shiftIndex + 1, bindingCollection.Touchpad2DirectionalGroup, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup);
                        if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.Touchpad2DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref deflectionPointsForVirtualStick, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2AtHighPerformanceTemplate, performance, traceWriteTag, touchpad2InheritVirtualStick, isFlydigiApex2AdditionalStick))
                        {
                            Tracer.TraceWrite("InheritGroupMappingsToShift: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                            return false;
                        }
                    }
                }
            }

            // Touchpad 1
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) && bindingCollection.LeftTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad1DirectionalGroup.IsBoundToAnyInvertedMouse)
            {
                // 8) TOUCHPAD 1 TO VIRTUAL MOUSE
                if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsUnmapped)
                {
                    // If having mapping at Shift then not try to inherit!
                    // Compile touchpad as virtual mouse cursor and position with directional mappings
                    BaseTouchpadDirectionalGroup touchpadBindingGroup = bindingCollection.Touchpad1DirectionalGroup;
                    // Besides the shift group allowing a virtual mouse, this case requires the
                    // main touchpad group to be bound to an inverted mouse. Sensitivity is
                    // resolved as in the gyro mouse case, but from the main touchpad group.
                    BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION leftStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                    List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = new List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                    byte virtualMouseSensitivityX = (byte)bindingCollection.MouseSensitivity;
                    byte virtualMouseSensitivityY = (byte)bindingCollection.MouseSensitivity;
                    // Smoothing always comes from the main touchpad group, whether or not it uses
                    // the global sensitivity.
                    byte virtualMouseSmoothing = (byte)touchpadBindingGroup.MouseSmoothing;

                    if (!touchpadBindingGroup.IsUseGlobalMouseSensitivity)
                    {
                        GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, touchpadBindingGroup, ref virtualMouseSensitivityX, ref virtualMouseSensitivityY);
                    }
                    // The deflection uses the main touchpad group alone, with both boolean
                    // arguments false, whereas the gyro mouse case passes true first.
                    deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflection(controllerType, touchpadBindingGroup, ref leftStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false);

                    // CompileTrackPadToVirtualMouse receives the resolved sensitivity and
                    // smoothing and the main group's Rotation. It also receives the same
                    // touchpad1AtHighPerformanceTemplate reference that the touchpad 1 stick case
                    // may have passed on earlier.
                    if (!CompileTrackPadToVirtualMouse(controllerIndex, controllerType, ref controllerProfile, touchpadBindingGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref deflectionPointsForVirtualStick, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1AtHighPerformanceTemplate, virtualMouseSensitivityX, virtualMouseSensitivityY, virtualMouseSmoothing, traceWriteTag, bindingCollection.Touchpad1DirectionalGroup.Rotation))
                    {
                        Tracer.TraceWrite("InheritGroupMappingsToShift: CompileTrackPadToVirtualMouse return false!", false);
                        return false;
                    }
                }
            }

            // Touchpad 2
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) && bindingCollection.RightTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad2DirectionalGroup.IsBoundToAnyInvertedMouse)
            {
                // 9) TOUCHPAD 2 TO VIRTUAL MOUSE
                if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsUnmapped)
                {
                    // If having mapping at Shift then not try to inherit!
                    // Compile touchpad as virtual mouse cursor and position with directional mappings
                    BaseTouchpadDirectionalGroup touchpadBindingGroup = bindingCollection.Touchpad2DirectionalGroup;
                    // This case matches the touchpad 1 mouse case, using the Touchpad2 groups, the
                    // right touchpad counter and touchpad2AtHighPerformanceTemplate.
                    BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION rightStickDeflection = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                    List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPointsForVirtualStick = new List<BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                    byte virtualMouseSensitivityX = (byte)bindingCollection.MouseSensitivity;
                    byte virtualMouseSensitivityY = (byte)bindingCollection.MouseSensitivity;
                    byte virtualMouseSmoothing = (byte)touchpadBindingGroup.MouseSmoothing;

                    if (!touchpadBindingGroup.IsUseGlobalMouseSensitivity)
                    {
                        GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, touchpadBindingGroup, ref virtualMouseSensitivityX, ref virtualMouseSensitivityY);
                    }
                    deflectionPointsForVirtualStick = PrepareDirectionalGroupDeflection(controllerType, touchpadBindingGroup, ref rightStickDeflection, licenseData, ref needAdvancedMappingFeature, false, false);

                    // A false result from the mouse compiler ends the method, as in the touchpad 1
                    // mouse case.
                    if (!CompileTrackPadToVirtualMouse(controllerIndex, controllerType, ref controllerProfile, touchpadBindingGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref deflectionPointsForVirtualStick, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2AtHighPerformanceTemplate, virtualMouseSensitivityX, virtualMouseSensitivityY, virtualMouseSmoothing, traceWriteTag, bindingCollection.Touchpad2DirectionalGroup.Rotation))
                    {
                        Tracer.TraceWrite("InheritGroupMappingsToShift: CompileTrackPadToVirtualMouse return false!", false);
                        return false;
                        
                    }
                }
            }

            // Touchpad 1
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) && bindingCollection.LeftTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad)
            {
                // 10) VIRTUAL TOUCHPAD 1
                if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsUnmapped)
                {
                    // If having mapping at Shift then not try to inherit!
                    // Compile touchpad as virtual touchpad with directional mappings
                    BaseTouchpadDirectionalGroup touchpadBindingGroup = bindingCollection.Touchpad1DirectionalGroup;
                    // Touchpad-to-touchpad inheritance requires the main group to be bound to a
                    // DS4 touchpad. No deflection points are prepared;
                    // CompileSteamTrackPadToVirtualTouchpad does the work with the shared
                    // counters, the performance setting and the layer number.
                    if (!CompileSteamTrackPadToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile, touchpadBindingGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1AtHighPerformanceTemplate, performance, traceWriteTag))
                    {
                        Tracer.TraceWrite("InheritGroupMappingsToShift: CompileSteamTrackPadToVirtualTouchpad return false!", false);
                        return false;
                    }
                }
            }

            // Touchpad 2
            if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) && bindingCollection.RightTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad)
            {
                // 11) VIRTUAL TOUCHPAD 2
                if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsUnmapped)
                {
                    // If having mapping at Shift then not try to inherit!
                    // Compile touchpad as virtual touchpad with directional mappings
                    BaseTouchpadDirectionalGroup touchpadBindingGroup = bindingCollection.Touchpad2DirectionalGroup;
                    // This is the same as the touchpad 1 case for Touchpad 2. It is the last case,
                    // so touchpad2AtHighPerformanceTemplate is not passed on after it.
                    if (!CompileSteamTrackPadToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile, touchpadBindingGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, (shiftIndex + 1), ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2AtHighPerformanceTemplate, performance, traceWriteTag))
                    {
                        Tracer.TraceWrite("InheritGroupMappingsToShift: CompileSteamTrackPadToVirtualTouchpad return false!", false);
                        return false;
                    }
                }
            }
            // This point is reached when no case failed, including when every case was skipped
            // because nothing qualified for inheritance.
            return true;
        }
        #endregion
    }
}
