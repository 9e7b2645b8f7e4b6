/*
 * Detects when the main layer's mouse profile leaves the left mouse button or the mouse
 * directional group unmapped, then warns the user, offers a fix, or fixes the configuration.
 * TryShowUnmappedMouseWarning runs IsMouseUnmapped on the main mouse bindings and on each shift
 * layer. It looks for a layer where the mouse still works and a jump-to-layer that reaches it. It
 * then picks one of three outcomes: tell the user about the existing jump button, offer to add a
 * Left Windows key jump to that layer, or warn that no such layer exists. Outcomes go through
 * message boxes when showGuiMessages is set, and through dialogs added to an EnableRemapResponse
 * when an EnableRemapBundle is given; a dialog is skipped once the bundle's UserActions already
 * holds its button action. Changes are written back to configPath and signalled through
 * shouldReloadConfig, while IsJoyconPair is a separate check over controller profile collections.
 */
using System;
using System.Linq;
using JalraLia.NET.Common.Localization;
using System.Windows;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.JSONModel;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Both out flags start false and are set only on the paths below. shouldCancelApply is set
        /// when the user picks Cancel or when a remap dialog is queued and needs an answer first.
        /// shouldReloadConfig is set only after the bindings file was written without an exception.
        /// Exceptions from the write are traced and swallowed, so the caller then just sees no
        /// reload requested. The method returns early with no message when layer 0 has no mouse
        /// sub-config, no main binding collection, or no unmapped mouse.
        /// </summary>
        private static void TryShowUnmappedMouseWarning(string configPath, ConfigData configData, LicenseData licenseData, string traceWriteTag, out bool shouldCancelApply,
            out bool shouldReloadConfig, bool showGuiMessages, EnableRemapBundle enableRemapBundle = null, EnableRemapResponse enableRemapResponse = null)
        {
            var isEnableRemap = enableRemapBundle != null;

            // Remap mode depends on the bundle alone; a missing response is replaced so the
            // AddDialog calls below always have a target.
            if (isEnableRemap && enableRemapResponse == null)
            {
                enableRemapResponse = new EnableRemapResponse();
            }

            // Layer 0 is the main layer, so shift layers run from 1 to LayersCount - 1, and layer
            // i uses ShiftXBBindingCollections[i - 1]. With LayersCount 4, i runs 1 to 3 and reads
            // indexes 0 to 2.
            var enabledSubConfigCount = configData.LayersCount - 1;
            shouldCancelApply = false;
            shouldReloadConfig = false;

            if (!configData.IsSubConfigMouseExist(0))
            {
                return;
            }

            var mouseBindingCollection = configData.FindSubConfigMouse(0, false)?.MainXBBindingCollection;
            if (mouseBindingCollection == null)
            {
                return;
            }

            // Whether the directional group counts depends on the advanced mapping license; see
            // IsMouseUnmapped.
            if (!IsMouseUnmapped(mouseBindingCollection, licenseData.IsAdvancedMappingFeatureUnlocked))
            {
                return;
            }

            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                Tracer.TraceWriteTag(traceWriteTag, "Mouse unmapped in main");
            }

            // emptyLayerNumber ends as the shift layer where the mouse is still mapped, or 0 if
            // there is none. jumpToLayerButtonDescription becomes the readable name of the control
            // that jumps there, and keyboardHasToggle records whether that jump toggles. Four
            // passes fill them, and each later pass runs only if the earlier ones found nothing.
            var emptyLayerNumber = 0;
            var haveLWinJumpToLayers = false;
            var jumpToLayerButtonDescription = "";
            var keyboardHasToggle = false;

            // First pass: the lowest layer that has a main jump-to-layer on the Left Windows key.
            // It stops at that layer even when the mouse is unmapped there. In that case
            // emptyLayerNumber stays 0 and no later pass runs, so the final warn-only branch is
            // taken.
            for (var i = 1; i <= enabledSubConfigCount; i++)
            {
                // The count check skips layers for which the mouse collection has no shift
                // collection, which also keeps the [i - 1] lookup in range.
                if (i - 1 < mouseBindingCollection.ShiftXBBindingCollections.Count &&
                    configData.IsMainJumpToLayerExist(i, KeyScanCodeV2.LWin, out var jumpToLayerXBBinding))
                {
                    haveLWinJumpToLayers = true;

                    if (!IsMouseUnmapped(mouseBindingCollection.ShiftXBBindingCollections[i - 1],
                        licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        emptyLayerNumber = i;
                    }

                    // The description comes from the jump's own button: a gamepad button name via
                    // GetGamepadButtonDescriptionForTrace, otherwise the key's FriendlyName. It
                    // stays empty when the binding or its button is unset, which later leads to
                    // the offer-to-fix branch.
                    if (jumpToLayerXBBinding != null && jumpToLayerXBBinding.ControllerButton?.IsSet ==
                        true)
                    {
                        jumpToLayerButtonDescription = jumpToLayerXBBinding.ControllerButton.IsGamepad
                            ? GetGamepadButtonDescriptionForTrace(
                                jumpToLayerXBBinding.ControllerButton.GamepadButton)
                            : jumpToLayerXBBinding.ControllerButton.KeyScanCode.FriendlyName;

                        // This counts as a toggle only if some activator both jumps to a shift and
                        // has the Toggle shift type, and the toggle feature is licensed; the
                        // result picks between the two informational message texts.
                        if (jumpToLayerXBBinding.ActivatorXBBindingDictionary.Any(x =>
                                x.Value.IsJumpToShiftPresent &&
                                x.Value.GetCurrentShiftType() == ActivatorShiftType.Toggle) &&
                            licenseData.IsToggleFeatureUnlocked)
                        {
                            keyboardHasToggle = true;
                        }
                    }

                    break;
                }
            }

            // Second pass: the lowest layer where the mouse is mapped and IsMainJumpToLayerExist
            // finds a jump with the flags false, true and the Left Windows key passed.
            if (!haveLWinJumpToLayers)
            {
                for (var i = 1; i <= enabledSubConfigCount; i++)
                {
                    if (i - 1 < mouseBindingCollection.ShiftXBBindingCollections.Count &&
                        !IsMouseUnmapped(mouseBindingCollection.ShiftXBBindingCollections[i - 1],
                            licenseData.IsAdvancedMappingFeatureUnlocked) &&
                        configData.IsMainJumpToLayerExist(i, out var jumpToLayerXBBinding, false, true, KeyScanCodeV2.LWin))
                    {
                        if (jumpToLayerXBBinding != null && jumpToLayerXBBinding.ControllerButton?.IsSet == true)
                        {
                            jumpToLayerButtonDescription = jumpToLayerXBBinding.ControllerButton.IsGamepad
                                ? GetGamepadButtonDescriptionForTrace(
                                    jumpToLayerXBBinding.ControllerButton.GamepadButton)
                                : jumpToLayerXBBinding.ControllerButton.KeyScanCode.FriendlyName;
                            if (jumpToLayerXBBinding.ActivatorXBBindingDictionary.Any(x =>
                                    x.Value.IsJumpToShiftPresent &&
                                    x.Value.GetCurrentShiftType() == ActivatorShiftType.Toggle) &&
                                licenseData.IsToggleFeatureUnlocked)
                            {
                                keyboardHasToggle = true;
                            }
                        }

                        // The layer is taken even when no button description could be read, which
                        // sends that case to the offer-to-fix branch.
                        emptyLayerNumber = i;

                        break;
                    }
                }
            }

            // Third pass: the same test as the second, but with the first flag of
            // IsMainJumpToLayerExist set to true.
            if (!haveLWinJumpToLayers && emptyLayerNumber == 0)
            {
                for (var i = 1; i <= enabledSubConfigCount; i++)
                {
                    if (i - 1 < mouseBindingCollection.ShiftXBBindingCollections.Count &&
                        !IsMouseUnmapped(mouseBindingCollection.ShiftXBBindingCollections[i - 1],
                            licenseData.IsAdvancedMappingFeatureUnlocked) &&
                        configData.IsMainJumpToLayerExist(i, out var jumpToLayerXBBinding, true, true, KeyScanCodeV2.LWin))
                    {
                        if (jumpToLayerXBBinding != null && jumpToLayerXBBinding.ControllerButton?.IsSet == true)
                        {
                            jumpToLayerButtonDescription = jumpToLayerXBBinding.ControllerButton.IsGamepad
                                ? GetGamepadButtonDescriptionForTrace(
                                    jumpToLayerXBBinding.ControllerButton.GamepadButton)
                                : jumpToLayerXBBinding.ControllerButton.KeyScanCode.FriendlyName;
                            if (jumpToLayerXBBinding.ActivatorXBBindingDictionary.Any(x =>
                                    x.Value.IsJumpToShiftPresent &&
                                    x.Value.GetCurrentShiftType() == ActivatorShiftType.Toggle) &&
                                licenseData.IsToggleFeatureUnlocked)
                            {
                                keyboardHasToggle = true;
                            }
                        }

                        emptyLayerNumber = i;

                        break;
                    }
                }
            }

            // Last pass: any layer where the mouse is mapped, with no jump required. The
            // description stays empty, so a layer found here leads to the offer to add a Left
            // Windows key jump.
            if (!haveLWinJumpToLayers && emptyLayerNumber == 0)
            {
                for (var i = 1; i <= enabledSubConfigCount; i++)
                {
                    if (i - 1 < mouseBindingCollection.ShiftXBBindingCollections.Count &&
                        !IsMouseUnmapped(mouseBindingCollection.ShiftXBBindingCollections[i - 1],
                            licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        emptyLayerNumber = i;

                        break;
                    }
                }
            }

            // 11571 is the default heading; it is replaced by 12502 only when an existing jump
            // button was found.
            var friendlyConfigMessage = DTLocalization.GetString(11571);
            var friendlyMessage = "";

            // Three outcomes. A mapped layer with a known jump button only informs. A mapped layer
            // without one offers to add a jump. No mapped layer at all warns and allows only
            // continue or cancel.
            if (emptyLayerNumber > 0)
            {
                if (!string.IsNullOrEmpty(jumpToLayerButtonDescription))
                {
                    friendlyConfigMessage = DTLocalization.GetString(12502);
                    // The button description is placed into message 11572 for a toggling jump, or
                    // 11573 otherwise.
                    friendlyMessage = keyboardHasToggle
                        ? string.Format(DTLocalization.GetString(11572),
                            jumpToLayerButtonDescription)
                        : string.Format(DTLocalization.GetString(11573),
                            jumpToLayerButtonDescription);

                    if (showGuiMessages)
                    {
                        // The box key RemindAboutUnmappedMouse is the same name read from the
                        // registry below to decide whether the remap dialog is still queued.
                        MessageBoxWithDoNotShowLogic.Show(Application.Current.MainWindow, friendlyMessage,
                            MessageBoxButton.OK, MessageBoxImage.Information,
                            "RemindAboutUnmappedMouse", MessageBoxResult.OK,
                            false, 0.0, null, null, null, null,
                            friendlyConfigMessage);
                    }

                    // In remap mode a single-button dialog is queued unless the bundle already
                    // records UnmappedMouseInformational; unlike the other dialogs, this one does
                    // not cancel the apply.
                    if (isEnableRemap && RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "RemindAboutUnmappedMouse", true))
                    {
                        if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.UnmappedMouseInformational))
                        {
                            var responseDialog = new EnableRemapResponseDialog
                            {
                                Message = friendlyMessage,
                            };


                            responseDialog.AddButton(new EnableRemapResponseButton
                            {
                                Text = DTLocalization.GetString(5004),
                                ButtonAction = EnableRemapButtonAction.UnmappedMouseInformational,
                            }, true);


                            enableRemapResponse.AddDialog(responseDialog);
                        }
                    }

                    // Makes sure the target layer has a left mouse button binding. If none exists,
                    // one is added with its single activator mapped to NoInheritance, and the
                    // whole configuration is rewritten. When a binding already exists, nothing is
                    // written and no reload is requested.
                    if (mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings.Where(x => x.XBBinding != null && Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft)).ToList().Count <= 0)
                    {
                        var mouseControllerBinding = new ControllerBinding(new XBBinding(mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1]), mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings)
                        {
                            XBBinding =
                            {
                                KeyScanCode = KeyScanCodeV2.MouseButtonLeft
                            }
                        };
                        mouseControllerBinding.XBBinding.SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;

                        mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings.Add(mouseControllerBinding);

                        try
                        {
                            new ConfigJSON_3_0().WriteBindingsToFile(configPath, configData, out _);

                            shouldReloadConfig = true;
                        }
                        catch (Exception e)
                        {
                            Tracer.TraceException(e, nameof(TryShowUnmappedMouseWarning));
                        }
                    }
                }
                else
                {
                    // Offer-to-fix branch: a layer with a working mouse exists, but no jump button
                    // was found for it.
                    friendlyMessage =
                            DTLocalization.GetString(11574);
                    var yesText = DTLocalization.GetString(11575);
                    var noText = DTLocalization.GetString(11576);
                    var cancelText = DTLocalization.GetString(5005);

                    if (showGuiMessages)
                    {
                        // Only No and Cancel are checked: No returns without changes, Cancel also
                        // sets shouldCancelApply, and any other result continues to the fix.
                        var showResult = MessageBoxWithRememberMyChoiceLogic.Show(Application.Current.MainWindow, friendlyMessage,
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Question,
                        "ConfirmAskwhetherToFixConfigWithUnmappedMouse",
                        "GuiNamespace",
                        "AskwhetherToFixConfigWithUnmappedMouse",
                        false,
                        0.0,
                        null,
                        cancelText,
                        yesText,
                        noText,
                        friendlyConfigMessage);

                        if (showResult == MessageBoxResult.No)
                        {
                            return;
                        }

                        if (showResult == MessageBoxResult.Cancel)
                        {
                            shouldCancelApply = true;

                            return;
                        }
                    }

                    // The two registry names match the keys given to the message box above. While
                    // ConfirmAskwhetherToFixConfigWithUnmappedMouse reads true, remap mode queues
                    // a Yes/No dialog and cancels the apply until the bundle holds one of its two
                    // actions. A recorded "without changes" action returns, and a recorded "with
                    // changes" action continues to the fix. Outside remap mode, a true value goes
                    // on to the fix. When it reads false, a false
                    // AskwhetherToFixConfigWithUnmappedMouse returns without changes.
                    if (RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "ConfirmAskwhetherToFixConfigWithUnmappedMouse", true))
                    {
                        if (isEnableRemap)
                        {
                            if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.UnmappedMouseApplyWithConfigChanges))
                            {
                                if (!enableRemapBundle.UserActions.Exists(x =>
                                        x == EnableRemapButtonAction
                                            .UnmappedMouseApplyWithoutConfigChanges))
                                {
                                    var responseDialog = new EnableRemapResponseDialog
                                    {
                                        Message = friendlyConfigMessage + ". " + friendlyMessage,
                                    };


                                    responseDialog.AddButton(new EnableRemapResponseButton
                                    {
                                        Text = yesText,
                                        ButtonAction = EnableRemapButtonAction.UnmappedMouseApplyWithConfigChanges,
                                    }, true);
                                    responseDialog.AddButton(new EnableRemapResponseButton
                                    {
                                        Text = noText,
                                        ButtonAction = EnableRemapButtonAction.UnmappedMouseApplyWithoutConfigChanges,
                                    }, false);


                                    enableRemapResponse.AddDialog(responseDialog);
                                    // The apply is cancelled so the dialog can be answered first;
                                    // the fix is reached only once UserActions holds the "with
                                    // changes" action.
                                    shouldCancelApply = true;

                                    return;
                                }
                            }

                            if (enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.UnmappedMouseApplyWithoutConfigChanges))
                            {
                                return;
                            }
                        }
                    }
                    else if (!RegistryHelper.GetBool("GuiNamespace", "AskwhetherToFixConfigWithUnmappedMouse", true))
                    {
                        return;
                    }


                    // The fix adds a Left Windows key jump to the chosen layer in two places. One
                    // is the main keyboard bindings, when that sub-config is found. The other is
                    // the main mouse bindings, but only when they already hold at least one
                    // binding.
                    var baseBindingCollection = configData.FindSubConfigKeyboard(0, true)?.MainXBBindingCollection;
                    baseBindingCollection?.CreateLWinJumpToLayer(emptyLayerNumber);

                    if (mouseBindingCollection.ControllerBindings?.Count > 0)
                    {
                        mouseBindingCollection.CreateLWinJumpToLayer(emptyLayerNumber);
                    }


                    // This is the same left mouse button insertion as in the informational branch.
                    // Here, though, the file is written whether or not a binding was added,
                    // because the jump bindings above already changed the configuration.
                    if (mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings.Where(x => x.XBBinding != null && Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft)).ToList().Count <= 0)
                    {
                        var mouseControllerBinding = new ControllerBinding(new XBBinding(mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1]), mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings)
                        {
                            XBBinding =
                            {
                                KeyScanCode = KeyScanCodeV2.MouseButtonLeft
                            }
                        };

                        mouseControllerBinding.XBBinding.SingleActivator.MappedKey = KeyScanCodeV2.NoInheritance;

                        mouseBindingCollection.ShiftXBBindingCollections[emptyLayerNumber - 1].ControllerBindings.Add(mouseControllerBinding);
                    }

                    try
                    {
                        new ConfigJSON_3_0().WriteBindingsToFile(configPath, configData, out _);

                        shouldReloadConfig = true;
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceException(e, nameof(TryShowUnmappedMouseWarning));
                    }
                }
            }
            else
            {
                // Warn-only branch: no shift layer keeps the mouse mapped, so nothing is changed
                // and the user may only continue or cancel.
                friendlyMessage = DTLocalization.GetString(11577);
                var okText = DTLocalization.GetString(11099);
                var cancelText = DTLocalization.GetString(5005);

                if (showGuiMessages)
                {
                    var showResult = MessageBoxWithDoNotShowLogic.Show(Application.Current.MainWindow, friendlyMessage,
                        MessageBoxButton.OKCancel, MessageBoxImage.Question,
                        "RemindAboutUnmappedMouse", MessageBoxResult.OK,
                        false, 0.0, okText, cancelText, null, null,
                        friendlyConfigMessage);

                    // Any result other than Cancel leaves shouldCancelApply false.
                    shouldCancelApply = showResult == MessageBoxResult.Cancel;
                }

                // In remap mode an OK/Cancel dialog is queued and the apply cancelled until the
                // bundle records UnmappedMouseApplyInCaseConfigCantBeChanged; the dialog's Cancel
                // button carries NoAction.
                if (isEnableRemap && RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "RemindAboutUnmappedMouse", true))
                {
                    if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.UnmappedMouseApplyInCaseConfigCantBeChanged))
                    {
                        var responseDialog = new EnableRemapResponseDialog
                        {
                            Message = friendlyConfigMessage + ". " + friendlyMessage,
                        };


                        responseDialog.AddButton(new EnableRemapResponseButton
                        {
                            Text = okText,
                            ButtonAction = EnableRemapButtonAction.UnmappedMouseApplyInCaseConfigCantBeChanged,
                        });
                        responseDialog.AddButton(new EnableRemapResponseButton
                        {
                            Text = cancelText,
                            ButtonAction = EnableRemapButtonAction.NoAction,
                        }, false);


                        enableRemapResponse.AddDialog(responseDialog);
                        shouldCancelApply = true;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first left mouse button binding that is marked unmapped is examined. It counts
        /// as unmapped unless its single activator's mapped key has a description starting with
        /// MOUSE_BTN_1. The directional group counts only when advanced mapping is licensed. A null
        /// collection, a missing bindings list, or no unmapped left button binding all give false
        /// for the button part. Example: a left button mapped to a MOUSE_BTN_1 key plus an unmapped
        /// group with the license locked returns false.
        /// </summary>
        private static bool IsMouseUnmapped(BaseXBBindingCollection bindingCollection, bool isAdvancedMappingFeatureUnlocked)
        {
            if (bindingCollection == null)
            {
                return false;
            }

            var isMouseButtonUnmapped = false;
            var isMouseDirGroupUnmapped = false;

            if (bindingCollection.ControllerBindings != null)
            {
                var mouseControllerBindings = bindingCollection.ControllerBindings.Where(x =>
                        x.XBBinding != null && Equals(x.XBBinding.KeyScanCode, KeyScanCodeV2.MouseButtonLeft) &&
                        x.XBBinding.IsUnmapped)
                    .ToList();
                if (mouseControllerBindings.Count > 0)
                {
                    var isMouseButtonMappedSetAsTurbo = false;
                    // With no single activator, the unmapped left button is counted as unmapped.
                    if (mouseControllerBindings[0].XBBinding.SingleActivator != null)
                    {
                        isMouseButtonMappedSetAsTurbo = mouseControllerBindings[0].XBBinding.SingleActivator.MappedKey != null &&
                                                        mouseControllerBindings[0].XBBinding.SingleActivator.MappedKey.Description.StartsWith("MOUSE_BTN_1");
                    }

                    isMouseButtonUnmapped = mouseControllerBindings[0].XBBinding.IsUnmapped
                                            && !isMouseButtonMappedSetAsTurbo;
                }
            }

            // Without the advanced mapping license the directional group is ignored, so only the
            // left button decides.
            if (isAdvancedMappingFeatureUnlocked)
            {
                if (bindingCollection.MouseDirectionalGroup != null)
                {
                    isMouseDirGroupUnmapped = bindingCollection.MouseDirectionalGroup.IsUnmapped;
                }
            }

            return isMouseDirGroupUnmapped || isMouseButtonUnmapped;
        }

        /// <summary>
        /// Returns true only when exactly two collections report a known controller family and both
        /// families are gamepads. In addition, the first gamepad controller types of entries 0 and
        /// 1 of the array must be a left and a right Joy-Con, in either order. Null or empty input
        /// gives false.
        /// </summary>
        private static bool IsJoyconPair(ref ControllerProfileInfoCollection[] controllerInfos)
        {
            if (controllerInfos == null) return false;
            if (controllerInfos.Length == 0) return false;
            var result = false;
            var controllerProfileInfos = controllerInfos.Where(x => x.ControllerFamily != ControllerFamily.Unknown).ToList();
            if (controllerProfileInfos.Count == 2)
            {
                if (controllerProfileInfos.All(x => x.ControllerFamily.IsGamepad()))
                {
                    // Each side takes the first gamepad controller type listed in its collection,
                    // read from entries 0 and 1 of the unfiltered array.
                    var firstJoyconType = controllerInfos[0].ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                    var secondJoyconType = controllerInfos[1].ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad()).Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                    if (firstJoyconType == ControllerTypeEnum.NintendoSwitchJoyConL && secondJoyconType == ControllerTypeEnum.NintendoSwitchJoyConR) result = true;
                    if (firstJoyconType == ControllerTypeEnum.NintendoSwitchJoyConR && secondJoyconType == ControllerTypeEnum.NintendoSwitchJoyConL) result = true;
                }
            }

            return result;
        }
    }
}
