/*
 * Reads radial-menu and peripheral-button settings from a parsed config JSON into the app's
 * binding model. ReadRadialMenu puts a default overlay menu on the config and finds the root
 * circle, the first one without a parent sector. It gathers the mappings of the radial-menu shift
 * layer and passes them to ReadRadialMenuCircle. That method copies circle settings, rebuilds the
 * sectors in ascending id order, binds sectors to mappings through mask conditions and expands
 * child circles one level deep. ReadMouseStickSettings copies range-checked stick values into a
 * directional group. The two peripheral-button readers turn mappings into activator entries on the
 * binding for one key scan code and then validate that binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping;
using BelsaZo;
using reWASDConfigJSON_3_0;
using XBEliteWPF;
using XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using RadialMenuSector = XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.SectorItem;
using Point = System.Windows.Point;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Wrappers;
using Newtonsoft.Json;
using System.Security.Cryptography;
using JsonSubTypes;
using JalraLia.NET.Common.ColorStuff;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {

        #region RadialMenu parsing from json


        /// <summary>
        /// Fills an existing circle from its JSON counterpart and returns unchanged if the circle,
        /// the JSON circle or the root JSON is null. A setting is overwritten only when the JSON
        /// carries it, so missing fields keep the defaults the caller already placed on the circle.
        /// Sector bindings and descriptions are read only when the shift mapping list is non-empty.
        /// Submenus are built only when processSubmenuAllowed is true.
        /// </summary>
        private void ReadRadialMenuCircle(ref RewasdJson rewasdJson, BaseXBBindingCollection overlayBaseCollection, OverlayMenuCircle circle, RadialMenuCircleJson jsonCircle, List<Mapping> radialMenuShiftMappingList = null, bool processSubmenuAllowed = false)
        {
            if (circle == null || jsonCircle == null || rewasdJson == null)
            {
                return;
            }

            if (jsonCircle.IsTintedBackground != null)
            {
                circle.IsTintedBackground = (bool)jsonCircle.IsTintedBackground;
            }

            if (jsonCircle.TintBackground != null)
            {
                circle.TintBackground = (int)jsonCircle.TintBackground;
            }

            if (!string.IsNullOrEmpty(jsonCircle.Monitor))
            {
                circle.Monitor = jsonCircle.Monitor;
            }

            if(jsonCircle.Scale != null)
            {
                circle.Scale = (int)jsonCircle.Scale;
            }

            if (jsonCircle.IsDelayBeforeOpening != null)
            {
                circle.IsDelayBeforeOpening = (bool)jsonCircle.IsDelayBeforeOpening;
            }

            if (jsonCircle.DelayBeforeOpening != null)
            {
                circle.DelayBeforeOpening = (int)jsonCircle.DelayBeforeOpening;
            }

            // The infinity flag sets 5000, but the timeout check below runs afterwards and wins.
            // For example, infinity true with a timeout of 300 gives DelayControls 300. A timeout
            // outside 0..5000 is ignored, leaving either 5000 or the prior value.
            if (jsonCircle.DelayControlsReleaseInfinity == true)
            {
                circle.DelayControls = 5000;
            }

            if (jsonCircle.DelayControlsReleaseTimeout != null && jsonCircle.DelayControlsReleaseTimeout >= 0 && jsonCircle.DelayControlsReleaseTimeout <= 5000)
            {
                circle.DelayControls = (int)jsonCircle.DelayControlsReleaseTimeout;
            }

            if (circle.Sectors == null)
            {
                circle.Sectors = new List<RadialMenuSector>();
            }

            // Sectors are always rebuilt from scratch. If no JSON sector points at this circle,
            // the circle is left with an empty list by the early return below.
            circle.Sectors.Clear();
            // Sectors belong to a circle through ParentCircleId. Null entries fall out because the
            // null-conditional comparison is never true for them.
            var jsonSectors = rewasdJson.RadialMenuSectors.Where(x => x?.ParentCircleId == jsonCircle.Id).ToList();
            if (jsonSectors.Count == 0)
            {
                return;
            }

            var sectorIds = new List<long>();
            // The Where filter is evaluated lazily as the loop adds ids, so it reads the growing
            // list each time. A repeated sector id is therefore skipped, and sectorIds ends up
            // holding distinct ids.
            foreach (var jsonSector in jsonSectors.Where(radialMenuSectorJson => !sectorIds.Exists(x => x == radialMenuSectorJson.Id)))
            {
                sectorIds.Add(jsonSector.Id);
            }

            // Sector order comes from ascending id, not file order. For example, ids 7, 3, 5
            // become sectors 3, 5, 7. For a duplicated id, Find below takes the first entry in
            // file order, so later entries with that id are dropped.
            sectorIds.Sort();

            foreach (var sectorId in sectorIds)
            {
                var jsonSector = jsonSectors.Find(x => x?.Id == sectorId);
                if(jsonSector == null)
                {
                    continue;
                }

                // A sector closes on apply unless the JSON explicitly says otherwise.
                var radialMenuSector = new RadialMenuSector
                {
                    IsCloseOnApply = true
                };
                if (jsonSector.IsCloseOnApply != null)
                {
                    radialMenuSector.IsCloseOnApply = (bool)jsonSector.IsCloseOnApply;
                }

                // Only a list of exactly three components is read, as red, green and blue, each
                // cast to byte. Any other length leaves SectorColor unset.
                if (jsonSector.Color?.Count > 0)
                {
                    if (jsonSector.Color?.Count == 3)
                    {
                        Color color = Color.FromRgb((byte)jsonSector.Color[0], (byte)jsonSector.Color[1], (byte)jsonSector.Color[2]);
                        radialMenuSector.SectorColor = new zColor(color);
                    }
                }

                // Only standard icons are resolved, by matching Resource against the known
                // StandardIcons list. A standard icon missing from that list, or any user icon,
                // leaves SelectedIcon unset.
                if (jsonSector.RadialMenuIcon?.Resource != null)
                {
                    if (!string.IsNullOrEmpty(jsonSector.RadialMenuIcon?.Resource))
                    {
                        switch (jsonSector.RadialMenuIcon.IconTypeJson)
                        {
                            case IconTypeJson.Standard:
                                {
                                    if (RadialMenuIcons.StandardIcons?.Count > 0)
                                    {
                                        if (RadialMenuIcons.StandardIcons.Exists(x => x.Resource == jsonSector.RadialMenuIcon.Resource))
                                        {
                                            var foundIcon = RadialMenuIcons.StandardIcons.Find(x => x.Resource == jsonSector.RadialMenuIcon.Resource);
                                            // A new StandardIcon is built from the found entry's
                                            // fields instead of reusing the shared list entry.
                                            radialMenuSector.SelectedIcon = new StandardIcon(foundIcon.Resource, foundIcon.Categories, foundIcon.Description);
                                        }
                                    }
                                }
                                break;
                            case IconTypeJson.User: break;
                        }
                    }
                }

                // A sector is linked to a mapping through a mask whose RadialMenuSet holds this
                // sector's (circle id, sector id) pair. The shift-layer mapping whose condition
                // mask has that mask id supplies the sector's binding.
                if (radialMenuShiftMappingList?.Count > 0)
                {
                    // This checks the raw masks first, so JsonGetMaskList is only called when some
                    // mask references this sector.
                    var isRMshiftMask = rewasdJson.Masks?.Exists(x => x.MaskMask?.RadialMenuSet?.Exists(y => y != null && y.CircleId == jsonSector.ParentCircleId && y.SectorId == jsonSector.Id) == true);
                    if (isRMshiftMask == true)
                    {
                        var jsonMaskList = JsonGetMaskList(ref rewasdJson, true)?.Where(x => x.MaskMask?.RadialMenuSet != null && x.MaskMask.RadialMenuSet.Any(b => b.CircleId == jsonSector.ParentCircleId && b.SectorId == jsonSector.Id)).ToList();
                        if (jsonMaskList?.Count > 0)
                        {
                            // Only the first matching mask is used, and its id must be positive.
                            // The lookup below also requires a Single activator, so a mask used
                            // only by Long or Double mappings yields no match.
                            if (jsonMaskList[0].MaskMask?.Id > 0 && radialMenuShiftMappingList.Exists(x => x.Condition.Mask?.Id == jsonMaskList[0].MaskMask.Id))
                            {
                                var jsonMapping = radialMenuShiftMappingList.Find(x => x.Condition?.Mask?.Id == jsonMaskList[0].MaskMask.Id && x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Single);
                                // Every sector binding shares the radial menu base collection
                                // passed down from ReadRadialMenu, including bindings inside
                                // submenus.
                                radialMenuSector.XBBinding = new XBBinding(overlayBaseCollection);
                                ReadOverlayMapping(ref rewasdJson, radialMenuSector.XBBinding, jsonMapping);
                            }

                        }
                    }

                    // The sector description goes to the binding's SingleActivator and is stored
                    // only if that activator exists. A binding is created just to hold it when no
                    // mapping was attached. This sits inside the shift-list check, so without
                    // shift mappings descriptions are not read.
                    if (!string.IsNullOrEmpty(jsonSector.Description))
                    {
                        if (radialMenuSector.XBBinding == null)
                        {
                            radialMenuSector.XBBinding = new XBBinding(overlayBaseCollection);
                        }

                        if (radialMenuSector.XBBinding.SingleActivator != null)
                        {
                            radialMenuSector.XBBinding.SingleActivator.Description = jsonSector.Description;
                        }
                    }
                }

                // A child circle id must be positive and must match an existing circle. Otherwise
                // the sector is added as a plain sector with no submenu.
                if (processSubmenuAllowed)
                {
                    if (jsonSector.ChildCircleId != null)
                    {
                        if (jsonSector.ChildCircleId > 0)
                        {
                            if (!rewasdJson.RadialMenuCircles.Exists(x => x.Id == jsonSector.ChildCircleId))
                            {
                                circle.Sectors.Add(radialMenuSector);
                                continue;
                            }

                            // The submenu starts with the same defaults as the root menu in
                            // ReadRadialMenu. JSON fields missing on the child circle therefore
                            // end up with these values.
                            radialMenuSector.Submenu = new OverlayMenuCircle
                            {
                                IsTintedBackground = true,
                                Scale = 60,
                                Monitor = "",
                                TintBackground = 40,
                                IsDelayBeforeOpening = false,
                                DelayBeforeOpening = 500,
                                DelayControls = 300
                            };
                            // The sector is added before its submenu is read, so it keeps its
                            // sorted position in the parent.
                            circle.Sectors.Add(radialMenuSector);

                            var jsonCircleChild = rewasdJson.RadialMenuCircles.Find(x => x.Id == jsonSector.ChildCircleId);
                            // processSubmenuAllowed is left at its default of false here. Sectors
                            // of the child circle are read and bound, but their own child circles
                            // are not expanded. This also keeps circular references from recursing
                            // more than once.
                            ReadRadialMenuCircle(ref rewasdJson, overlayBaseCollection, radialMenuSector.Submenu, jsonCircleChild, radialMenuShiftMappingList);
                            continue;
                        }
                    }
                }

                circle.Sectors.Add(radialMenuSector);
            }
        }

        /// <summary>
        /// Every call replaces configData.OverlayMenu with a default menu, even when it returns
        /// false. It returns false when no circle lacks a parent sector. Otherwise it returns
        /// whatever IsNonDefalut reports after reading. A radialMenuShiftIndex of zero or less
        /// leaves the mapping list null, so sectors get no bindings or descriptions.
        /// </summary>
        private bool ReadRadialMenu(ref RewasdJson rewasdJson, ConfigData configData, int radialMenuShiftIndex)
        {
            configData.OverlayMenu = new OverlayMenuVM
            {
                Menu = new OverlayMenuCircle
                {
                    Sectors = new List<RadialMenuSector>(),
                    IsTintedBackground = true,
                    Scale = 60,
                    Monitor = "",
                    TintBackground = 40,
                    IsDelayBeforeOpening = false,
                    DelayBeforeOpening = 500,
                    DelayControls = 300
                }
            };
            var jsonCircles = rewasdJson.RadialMenuCircles;
            // The root circle is the one without ParentSectorId. Without a root there is nothing
            // to read, and the default menu stays in place.
            if (!jsonCircles.Exists(x => x.ParentSectorId == null))
            {
                return false;
            }

            List<Mapping> radialMenuShiftMappingList = null;
            var jsonMappingListFull = JsonGetMappingList(ref rewasdJson, true);
            if (jsonMappingListFull != null)
            {
                if (radialMenuShiftIndex > 0)
                {
                    // The radial-menu layer's mappings are the ones written with its shift id.
                    radialMenuShiftMappingList = jsonMappingListFull.FindAll(x => x?.Condition?.ShiftId == radialMenuShiftIndex);
                }
            }


            // If several circles lack a parent sector, only the first in list order is read and
            // the others are ignored.
            var firstRadialMenuCircle = jsonCircles.FirstOrDefault(x => x.ParentSectorId == null);
            var overlayBaseCollection = configData.GetRadialMenuBaseXbBindingCollection();
            // Only this root call allows submenus.
            ReadRadialMenuCircle(ref rewasdJson, overlayBaseCollection, configData.OverlayMenu.Menu, firstRadialMenuCircle, radialMenuShiftMappingList, true);

            return configData.OverlayMenu.IsNonDefalut();
        }

        #endregion

        #region read from json methods

        /// <summary>
        /// Copies stick settings from JSON into the mouse directional group. An absent or
        /// out-of-range value leaves the group's current value. The whole body sits in a try with
        /// an empty catch. An exception at any step keeps the assignments made before it and skips
        /// the ones after it, including Sensitivity.
        /// </summary>
        private void ReadMouseStickSettings(BaseDirectionalAnalogGroup mouseDirectionalGroup, ref StickClass stickClass)
        {
            if (mouseDirectionalGroup == null || stickClass == null)
            {
                return;
            }

            try
            {
                if (stickClass.SpringMode != null)
                {
                    if (stickClass.SpringMode != null)
                    {
                        mouseDirectionalGroup.SpringMode = (bool)stickClass.SpringMode;
                    }
                }

                if (stickClass.NoiseFilter != null)
                {
                    if (stickClass.NoiseFilter != null)
                    {
                        // NoiseFilter is accepted only in 1..20. Zero is rejected along with
                        // larger values.
                        if (stickClass.NoiseFilter > 0 && stickClass.NoiseFilter <= 20)
                        {
                            mouseDirectionalGroup.NoiseFilter = (UInt32)stickClass.NoiseFilter;
                        }
                    }
                }

                if (stickClass.ReturnTime != null)
                {
                    if (stickClass.ReturnTime != null)
                    {
                        // ReturnTime is checked only against the upper bound of 255 before the
                        // byte cast.
                        if (stickClass.ReturnTime <= 255)
                        {
                            mouseDirectionalGroup.ReturnTime = (byte)stickClass.ReturnTime;
                        }
                    }
                }

                if (stickClass.Smoothing != null)
                {
                    if (stickClass.Smoothing != null)
                    {
                        // Smoothing is accepted only in 1..9.
                        if (stickClass.Smoothing > 0 && stickClass.Smoothing <= 9)
                        {
                            mouseDirectionalGroup.Smoothing = (UInt32)stickClass.Smoothing;
                        }
                    }
                }

                // SpringMode here is the value possibly just read above. With spring mode on, the
                // deadzone is not read and XLow keeps its old value.
                if (!mouseDirectionalGroup.SpringMode)
                {
                    if (stickClass.Deadzone != null)
                    {
                        if (stickClass.Deadzone != null)
                        {
                            // The deadzone is stored as XLow and accepted up to 32768, which fits
                            // in UInt16.
                            if (stickClass.Deadzone <= 32768)
                            {
                                mouseDirectionalGroup.XLow = (UInt16)stickClass.Deadzone;
                            }
                        }
                    }
                }

                if (stickClass.ScaleFactorX != null)
                {
                    if (stickClass.ScaleFactorX != null)
                    {
                        // The X scale factor is accepted only in 1..5000.
                        if (stickClass.ScaleFactorX > 0 && stickClass.ScaleFactorX <= 5000)
                        {
                            mouseDirectionalGroup.ScaleFactorX = (UInt32)stickClass.ScaleFactorX;
                        }
                    }
                }

                // Y starts as a copy of X, so a missing or invalid Y mirrors X. A valid Y that
                // differs from X turns radial zoning off. For example, X 100 with Y 150 sets Y to
                // 150 and IsRadialZoning to false. An equal Y leaves IsRadialZoning untouched.
                mouseDirectionalGroup.ScaleFactorY = mouseDirectionalGroup.ScaleFactorX;
                if (stickClass.ScaleFactorY != null)
                {
                    if (stickClass.ScaleFactorY != null)
                    {
                        if (stickClass.ScaleFactorY > 0 && stickClass.ScaleFactorY <= 5000)
                        {
                            mouseDirectionalGroup.ScaleFactorY = (UInt32)stickClass.ScaleFactorY;
                            if ((UInt32)stickClass.ScaleFactorY != (UInt32)mouseDirectionalGroup.ScaleFactorX)
                            {
                                mouseDirectionalGroup.IsRadialZoning = false;
                            }
                        }
                    }
                }

                // Sensitivity is always replaced by the deflection computed from the JSON curves
                // for the mouse stick, even when no other field was present.
                var jsonXbSensitivity = GetStickDeflection(stickClass.Curves, reWASDCommon.Infrastructure.Enums.Stick.Mouse);
                mouseDirectionalGroup.Sensitivity = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jsonXbSensitivity);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the Single activator mapping for one peripheral key through ReadSingleActivator,
        /// which fills the ref locals, then normalizes the macro keys. Nothing is written if the
        /// collection has no binding for keyScanCode. The Single activator entry is replaced only
        /// when a mapping struct or a valid macro exists. The description and jump settings are
        /// still applied to whatever Single entry is already in the dictionary.
        /// </summary>
        private void ReadPeripheralButtonSingleActivator(ref RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, Mapping mapping, KeyScanCodeV2 keyScanCode, string mappingDescription)
        {
            BaseRewasdMapping mappingStruct = null;
            MacroSequence macroSequence = null;
            JumpToLayer jumpToLayer = null;
            bool isTurbo = false;
            bool isToggle = false;

            ReadSingleActivator(ref rewasdJson, mapping, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY, ref macroSequence, ref mappingStruct, ref jumpToLayer, ref isTurbo, ref isToggle, ref mappingDescription);
            macroSequence?.FixMacroSequenceKeys();

            if (bindings.ControllerBindings[keyScanCode] != null)
            {
                if (mappingStruct is not null || (macroSequence != null && macroSequence.IsMacroSequenceValid(false)))
                {
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single] =
                        new XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding(reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY, reWASDCommon.Infrastructure.Enums.ActivatorType.Single, macroSequence, mappingStruct, mappingDescription);
                    // A mapping struct with an empty macro becomes hold-until-release. A null
                    // macro makes the Count comparison false, so the type is not changed.
                    if (mappingStruct is not null && macroSequence?.Count == 0)
                    {
                        bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].MacroSequence.MacroSequenceType = reWASDCommon.Infrastructure.Enums.MacroSequenceType.HoldUntilRelease;
                    }

                    // The turbo and toggle flags are set both through the local setters and on the
                    // separate compiler flag fields.
                    bindings.ControllerBindings[keyScanCode].SingleActivator.SetIsTurboLocal(isTurbo);
                    bindings.ControllerBindings[keyScanCode].SingleActivator.SetIsToggleLocal(isToggle);
                    bindings.ControllerBindings[keyScanCode].SingleActivator.turboFlagForCompiler = isTurbo;
                    bindings.ControllerBindings[keyScanCode].SingleActivator.toggleFlagForCompiler = isToggle;
                    if (isTurbo || isToggle)
                    {
                        if (isTurbo && macroSequence != null)
                        {
                            // TurboDelay is copied from the macro only for turbo. Toggle alone
                            // keeps the activator's existing delay.
                            bindings.ControllerBindings[keyScanCode].SingleActivator.TurboDelay = (UInt32)macroSequence.TurboDelay;
                        }

                        bindings.ControllerBindings[keyScanCode].SingleActivator.MacroSequence.RepeatCount = 1; //infinity is false for turbo and toggle
                        bindings.ControllerBindings[keyScanCode].SingleActivator.MacroSequence.RepeatInterval = 0; //no OnRelease sleeps for turbo and toggle
                    }
                }

                if (!string.IsNullOrEmpty(mappingDescription))
                {
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].Description = mappingDescription;
                }

                // The jump target must be a layer from 0 to 19, or the jump is ignored entirely. A
                // delay counts only when positive, and postpone is applied only together with such
                // a delay. For example, Layer 3, Delay 200 and Postpone true give JumpToShift 3,
                // DelayBerforeJump 200, the delay checkbox on and postpone on.
                if (jumpToLayer != null)
                {
                    if (jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                    {
                        bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].JumpToShift = (int)jumpToLayer.Layer;
                        if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0)
                        {
                            bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].DelayBerforeJump = (int)jumpToLayer.Delay.Value;
                            bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].IsDelayBerforeJumpChecked = true;
                            if (jumpToLayer.Postpone == true)
                            {
                                bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[reWASDCommon.Infrastructure.Enums.ActivatorType.Single].IsPostponeMapping = true;
                            }
                        }
                    }
                }

                // The binding is found again by reference identity of the key scan code object,
                // not by value. If no entry matches, Validate is skipped. It runs last so it sees
                // every field set above.
                var controller = bindings.ControllerBindings.FirstOrDefault(cb => ReferenceEquals(cb.XBBinding.KeyScanCode, keyScanCode));
                controller?.Validate();
            }
        }

        /// <summary>
        /// Reads the non-Single activators for one peripheral key from its mapping list. Every
        /// ActivatorType value is visited, but only Long, Double, Triple, Start and Release are
        /// looked up, each by the first mapping with that activator type. Any other value, Single
        /// included, leaves mapping null and is skipped. The locals are declared inside the loop,
        /// so results from one activator never carry into the next.
        /// </summary>
        private void ReadPeripheralButtonOtherActivators(ref RewasdJson rewasdJson, ref BaseXBBindingCollection bindings, List<Mapping> mappings, KeyScanCodeV2 keyScanCode)
        {
            if (mappings == null)
            {
                return;
            }

            foreach (reWASDCommon.Infrastructure.Enums.ActivatorType activator in (reWASDCommon.Infrastructure.Enums.ActivatorType[])Enum.GetValues(typeof(reWASDCommon.Infrastructure.Enums.ActivatorType)))
            {
                BaseRewasdMapping mappingStruct = null;
                MacroSequence macroSequence = null;
                JumpToLayer jumpToLayer = null;
                bool isTurbo = false;
                bool isToggle = false;
                Mapping mapping = null;
                string mappingDescription = "";

                switch (activator)
                {
                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Long: mapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Long); break;
                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Double: mapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Double); break;
                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Triple: mapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Triple); break;
                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Start: mapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Start); break;
                    case reWASDCommon.Infrastructure.Enums.ActivatorType.Release: mapping = mappings.Find(x => x.Condition?.Mask?.Activator?.Type == reWASDConfigJSON_3_0.ActivatorType.Release); break;
                }

                if (mapping == null || activator == reWASDCommon.Infrastructure.Enums.ActivatorType.Single)
                {
                    continue;
                }

                // ReadOtherActivators receives the loop's activator and fills the ref locals the
                // same way ReadSingleActivator does for the single-press path.
                ReadOtherActivators(ref rewasdJson, activator, mapping, reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY, ref macroSequence, ref mappingStruct, ref jumpToLayer, ref isTurbo, ref isToggle, ref mappingDescription);
                macroSequence?.FixMacroSequenceKeys();

                if (bindings.ControllerBindings[keyScanCode] == null)
                {
                    continue;
                }

                // As in the single-press path, an activator is written when there is a mapping
                // struct or a valid macro.
                if (mappingStruct is not null || (macroSequence != null && macroSequence.IsMacroSequenceValid(false)))
                {
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator] =
                        new XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding(reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY, activator, macroSequence, mappingStruct, mappingDescription);
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].SetIsTurboLocal(isTurbo);
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].SetIsToggleLocal(isToggle);
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].turboFlagForCompiler = isTurbo;
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].toggleFlagForCompiler = isToggle;
                    if (isTurbo || isToggle)
                    {
                        // The turbo delay is copied for Long, Double, Triple and Start but not for
                        // Release. A turbo Release activator keeps the delay it was constructed
                        // with.
                        if ((isTurbo && activator == reWASDCommon.Infrastructure.Enums.ActivatorType.Long) || (isTurbo && activator == reWASDCommon.Infrastructure.Enums.ActivatorType.Double)
                            || (isTurbo && activator == reWASDCommon.Infrastructure.Enums.ActivatorType.Triple) || (isTurbo && activator == reWASDCommon.Infrastructure.Enums.ActivatorType.Start))
                        {
                            bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].TurboDelay = (UInt32)macroSequence.TurboDelay;
                        }

                        bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].MacroSequence.RepeatCount = 1; //infinity is false for turbo and toggle
                        bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].MacroSequence.RepeatInterval = 0; //no OnRelease sleeps for turbo and toggle
                    }
                }

                // As in the single-press path, the description is written even when the activator
                // entry was not replaced. In that case it goes to the entry already in the
                // dictionary for this activator.
                if (!string.IsNullOrEmpty(mappingDescription))
                {
                    bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].Description = mappingDescription;
                }

                // The same jump rules apply as for the single press: layer 0..19, a positive
                // delay, and postpone only with a delay.
                if (jumpToLayer != null)
                {
                    if (jumpToLayer.Layer >= 0 && jumpToLayer.Layer <= 19)
                    {
                        bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].JumpToShift = (int)jumpToLayer.Layer;
                        if (jumpToLayer.Delay != null && jumpToLayer.Delay > 0)
                        {
                            bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].DelayBerforeJump = (int)jumpToLayer.Delay.Value;
                            bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].IsDelayBerforeJumpChecked = true;
                            if (jumpToLayer.Postpone == true)
                            {
                                bindings.ControllerBindings[keyScanCode].ActivatorXBBindingDictionary[activator].IsPostponeMapping = true;
                            }
                        }
                    }
                }

                // Validation runs once per activator that had a mapping and a binding. A key with
                // several activators is therefore validated after each one is written.
                var controller = bindings.ControllerBindings.FirstOrDefault(cb => ReferenceEquals(cb.XBBinding.KeyScanCode, keyScanCode));
                controller?.Validate();
            }
        }

        #endregion
    }
}
