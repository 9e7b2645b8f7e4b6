/*
 * Writes a config's mask-conditioned bindings and its radial (overlay) menu into the JSON model.
 * WriteMasks walks every layer's mask collection and adds a JSON mask for each distinct valid
 * condition set whose complex counter is zero. WriteMasksBinding writes the bindings of masks with
 * more than one relevant item and a nonzero complex counter, treating index 0 as the base layer
 * and later indexes as shift layers. WriteRadialMenu clears and rebuilds the circle and sector
 * lists, and AddNewRadialMenuCircle recurses one level into submenus. All of them share one
 * maskCounter passed by ref, so each new mask takes the next number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu;
using System.ComponentModel;
using System.Windows.Media;

using Newtonsoft.Json;
using JsonSubTypes;

using JalraLia.NET.Common.Utils;

using static XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData;

namespace reWASDCommon.Infrastructure.JSONModel
{
    public partial class ConfigJSON_3_0
    {

        private void WriteMasksBinding(XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData configData, ShiftModificatorDictionary shiftModificators)
        {
            // The base layer, index 0, is always written with isShift false.
            WriteMasksBindingInternal(configData.AdditionalData[0].MaskBindingCollection, shiftModificators, false, 1);
            if (configData.LayersCount > 1)
            {
                // Bounded by AdditionalData.Count rather than LayersCount, and i doubles as the
                // shift number, so AdditionalData[i] is paired with shiftModificators[i].
                for (int i = 1; i < configData.AdditionalData.Count; i++)
                {
                    WriteMasksBindingInternal(configData.AdditionalData[i].MaskBindingCollection, shiftModificators, true, i);
                }
            }
        }
        private void WriteMasksBindingInternal(XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItemCollection maskItemCollection, ShiftModificatorDictionary shiftModificators, bool isShift, int shiftNum = 1)
        {
            foreach (XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItem maskItem in maskItemCollection)
            {
                // Masks with invalid conditions or at most one relevant item are not written here.
                if (!maskItem.IsMaskConditionsValid || maskItem.MaskConditions.RelevantItemsCount <= 1)
                {
                    continue;
                }

                uint complexMaskCounter = GetComplexMaskCounter(maskItem.MaskConditions.MaskItemBitMaskWrapper);
                // The counter is unsigned, so this only rejects zero; only items with a nonzero
                // counter go on to the writers, which receive it.
                if (complexMaskCounter <= 0)
                {
                    continue;
                }

                if (isShift)
                {
                    // On shift layer i, a mask whose conditions already contain that layer's own
                    // shift trigger (gamepad button or key scan code) is skipped.
                    if (((shiftModificators[shiftNum].IsGamepad && maskItem.MaskConditions.IsGamepadButtonPresent(shiftModificators[shiftNum].GamepadButton)) || (shiftModificators[shiftNum].IsKeyScanCode && maskItem.MaskConditions.IsKeyScanCodePresent(shiftModificators[shiftNum].KeyScanCode))))
                    {
                        continue;
                    }
                }
                
                // The mapped button and its activators are both written with button index 0 under
                // the same complex counter.
                WriteGamepadMappedButton((byte)0, maskItem.XBBinding, isShift, shiftNum, true, complexMaskCounter);
                WriteGamepadMappedButtonActivators((byte)0, maskItem.XBBinding, isShift, shiftNum, true, complexMaskCounter);
            }
        }

        /// <summary>
        /// Stops at the first layer that fails and returns false; maskCounter keeps the increments
        /// made before the failure, and layers are handled in AdditionalData order.
        /// </summary>
        private bool WriteMasks(ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList, XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData configData, ref uint maskCounter, byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            if (jsonMaskList == null)
            {
                return false;
            }

            foreach (AdditionalDataItem additionalDataItem in configData.AdditionalData)
            {
                if (!WriteMasksInternal(ref jsonMaskList, additionalDataItem.MaskBindingCollection, ref maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
                {
                    return false;
                }
            }

            return true;
        }

        private bool WriteMasksInternal(ref List<reWASDConfigJSON_3_0.Mask> jsonMaskList, XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItemCollection maskItemCollection, ref uint maskCounter, byte keyboardDeviceIndexStart, byte mouseDeviceIndexStart)
        {
            if (jsonMaskList == null)
            {
                return false;
            }

            // Holds the bit-mask wrappers already written for this one collection, so duplicates
            // are found only within a layer, not across layers.
            List<XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItemBitMaskWrapper> maskItemBitmaskWrapperList = new List<XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItemBitMaskWrapper>();
            foreach (XBEliteWPF.Infrastructure.KeyBindingsModel.Mask.MaskItem maskItem in maskItemCollection)
            {
                if (!maskItem.IsMaskConditionsValid)
                {
                    continue;
                }

                // Only items whose binding has a complex mask mapping, a zero rumble or a complex
                // mask description need a JSON mask.
                if (!(IsComplexMaskMappingExist(maskItem.XBBinding) || IsZeroRumbleExist(maskItem.XBBinding) || IsComplexMaskDescriptionExist(maskItem.XBBinding)))
                {
                    continue;
                }

                // The bit mask is rebuilt before its list is read; an empty list after
                // recalculation means there is nothing to write.
                maskItem.MaskConditions.RecalculateBitMask();
                if (maskItem.MaskConditions.MaskItemBitMaskWrapper.MaskItemBitMaskList.Count <= 0)
                {
                    continue;
                }

                uint complexMaskCounter = GetComplexMaskCounter(maskItem.MaskConditions.MaskItemBitMaskWrapper);
                // Skips a condition set equal (compared with false as the second argument) to one
                // already written, or one that already has a nonzero complex counter. Example: two
                // items with the same conditions and counter 0 reach here; the first is written as
                // mask N, the second is skipped, and maskCounter ends at N+1.
                if (maskItemBitmaskWrapperList.Exists(x => x.Equals(maskItem.MaskConditions.MaskItemBitMaskWrapper, false)) || (complexMaskCounter != 0))
                {
                    continue;
                }

                // A failed add aborts the whole write with false after tracing.
                if (!JsonAddComplexMask(ref jsonMaskList, maskItem.MaskConditions, maskCounter, keyboardDeviceIndexStart, mouseDeviceIndexStart))
                {
                    Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: writing complex mask failed");
                    return false;
                }

                maskItemBitmaskWrapperList.Add(maskItem.MaskConditions.MaskItemBitMaskWrapper);
                maskCounter++;
            }

            return true;
        }

        /// <summary>
        /// Builds one circle with id circleIndex and one sector per SectorItem, with sector ids
        /// taken from sectorIndex. When processSubmenuAllowed is true, child circles for submenu
        /// sectors follow; the recursive calls pass false, so nesting stops after one level. Most
        /// circle fields are set only when they differ from the values they are compared against,
        /// leaving those values out of the JSON.
        /// </summary>
        private void AddNewRadialMenuCircle(ref reWASDConfigJSON_3_0.RewasdJson json, XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.OverlayMenuCircle circle, ref int circleIndex, ref int sectorIndex, ref uint maskCounter, int radialMenuShiftIndex, bool processSubmenuAllowed = false)
        {
            reWASDConfigJSON_3_0.RadialMenuCircleJson newCircle = new reWASDConfigJSON_3_0.RadialMenuCircleJson()
            {
                Id = circleIndex,
                Sectors = new System.Collections.Generic.List<long>()
            };
            // IsTintedBackground is stored only when false, and TintBackground only when tinting
            // is on and the value is not 40.
            if (circle.IsTintedBackground == false)
            {
                newCircle.IsTintedBackground = circle.IsTintedBackground;
            }
            if ((circle.IsTintedBackground == true) && (circle.TintBackground != 40))
            {
                newCircle.TintBackground = circle.TintBackground;
            }
            if (!(string.IsNullOrEmpty(circle.Monitor) || (circle.Monitor == "")))
            {
                newCircle.Monitor = circle.Monitor;
            }

            if (circle.Scale != 60)
            {
                newCircle.Scale = circle.Scale;
            }
            if (circle.IsDelayBeforeOpening != false)
            {
                newCircle.IsDelayBeforeOpening = circle.IsDelayBeforeOpening;
            }
            if ((circle.IsDelayBeforeOpening == true) && (circle.DelayBeforeOpening != 500))
            {
                newCircle.DelayBeforeOpening = circle.DelayBeforeOpening;
            }
            // 300 writes nothing; 5000 becomes DelayControlsReleaseInfinity; 0 to 4999 is written
            // as the timeout (for example 1200 gives DelayControlsReleaseTimeout 1200); any other
            // value writes nothing.
            if (circle.DelayControls != 300)
            {
                if (circle.DelayControls == 5000)
                {
                    newCircle.DelayControlsReleaseInfinity = true;
                }
                else if (((circle.DelayControls >= 0) && (circle.DelayControls < 5000)))
                {
                    newCircle.DelayControlsReleaseTimeout = circle.DelayControls;
                }
            }
            // A child circle finds its parent through the sector already added with a matching
            // ChildCircleId, which works because the parent's sectors are added before the
            // recursion. The root finds none because WriteRadialMenu cleared the lists.
            if (json.RadialMenuSectors.Exists(x => ((x.ChildCircleId.HasValue) && (((x.ChildCircleId == newCircle.Id))))))
            {
                reWASDConfigJSON_3_0.RadialMenuSectorJson parentSector = json.RadialMenuSectors.Find(x => ((x.ChildCircleId.HasValue) && (((x.ChildCircleId == newCircle.Id)))));
                newCircle.ParentSectorId = parentSector.Id;
            }
            // Predicts submenu circle ids. Each child call adds exactly one circle and increments
            // circleIndex once, so the ids match. Example: root id 1 with submenu sectors A and B
            // gives A→2 and B→3; after the root, circleIndex is 2, so A's circle is created as 2
            // and B's as 3.
            int childCircleIndex = circleIndex + 1;
            List<XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.SectorItem> submenuSectors = new List<XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.SectorItem>();
            foreach (XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.SectorItem sectorItem in circle.Sectors)
            {
                reWASDConfigJSON_3_0.RadialMenuSectorJson newSector = new reWASDConfigJSON_3_0.RadialMenuSectorJson()
                {
                    Id = sectorIndex,
                    ParentCircleId = circleIndex,
                };
                // IsCloseOnApply is written only for a sector without a submenu whose flag is
                // false.
                if (!(sectorItem.IsSubmenuPresent() || sectorItem.IsCloseOnApply))
                {
                    newSector.IsCloseOnApply = sectorItem.IsCloseOnApply;
                }
                if (sectorItem.IsIconPresent())
                {
                    newSector.RadialMenuIcon ??= new reWASDConfigJSON_3_0.RadialMenuIcon();
                    // Any icon that is not a StandardIcon is stored as a user icon.
                    newSector.RadialMenuIcon.IconTypeJson = ((sectorItem.SelectedIcon is StandardIcon)
                        ? reWASDConfigJSON_3_0.IconTypeJson.Standard
                        : reWASDConfigJSON_3_0.IconTypeJson.User);
                    newSector.RadialMenuIcon.Resource = sectorItem.SelectedIcon.Resource;
                    if (!string.IsNullOrEmpty(sectorItem.SelectedIcon.Description))
                    {
                        newSector.RadialMenuIcon.Description = sectorItem.SelectedIcon.Description;
                    }
                }
                if (sectorItem.IsColorPresent())
                {
                    // The colour is stored as three numbers in R, G, B order.
                    newSector.Color ??= new List<long>();
                    newSector.Color.Add(sectorItem.SectorColor.R);
                    newSector.Color.Add(sectorItem.SectorColor.G);
                    newSector.Color.Add(sectorItem.SectorColor.B);
                }
                // Only the top-level call links submenus; in a child circle a submenu sector gets
                // no ChildCircleId and no circle.
                if (processSubmenuAllowed)
                {
                    if (sectorItem.IsSubmenuPresent())
                    {
                        if ((sectorItem.XBBinding != null) && (sectorItem.XBBinding.SingleActivator?.IsDescriptionPresent == true))
                        {
                            newSector.Description = sectorItem.XBBinding.SingleActivator.Description;
                        }

                        newSector.ChildCircleId = childCircleIndex;
                        submenuSectors.Add(sectorItem);
                        childCircleIndex++;
                    }
                }
                json.RadialMenuSectors.Add(newSector);
                // A leaf sector whose binding has an activator description or virtual mapping gets
                // an overlay mask keyed by circle and sector id. Its mapping is then written in
                // the radial menu's shift layer under the current maskCounter, which then
                // advances.
                if (!sectorItem.IsSubmenuPresent())
                {
                    if (sectorItem.XBBinding != null)
                    {
                        if (sectorItem.XBBinding.IsAnyActivatorDescriptionPresent || sectorItem.XBBinding.IsAnyActivatorVirtualMappingPresent)
                        {
                            List<reWASDConfigJSON_3_0.Mask> jsonMaskList = JsonGetMaskList(ref json);
                            if (!JsonAddOverlaySingleButtonMask(circleIndex, sectorIndex, ref jsonMaskList, maskCounter, ""))
                            {
                                // Returning here leaves this circle out of RadialMenuCircles and
                                // skips its remaining sectors and submenus; sectors already added
                                // stay in the list.
                                return;
                            }
                            WriteMappedButtonInternal(maskCounter, sectorItem.XBBinding, true, radialMenuShiftIndex, true, true, true);
                            maskCounter++;
                        }
                    }
                }
                newCircle.Sectors.Add(sectorIndex);
                sectorIndex++;
            }
            // The circle is added after all its sectors, and circleIndex advances only now, which
            // the childCircleIndex prediction above relies on.
            json.RadialMenuCircles.Add(newCircle);
            circleIndex++;
            if (processSubmenuAllowed)
            {
                foreach (XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu.SectorItem submenuSector in submenuSectors)
                {
                    AddNewRadialMenuCircle(ref json, submenuSector.Submenu, ref circleIndex, ref sectorIndex, ref maskCounter, radialMenuShiftIndex, false);
                }
            }
        }

        /// <summary>
        /// Returns true without writing when the menu has no sectors or is not non-default. Returns
        /// false on a null config, a null JSON object or a missing shift index.
        /// </summary>
        private bool WriteRadialMenu(XBEliteWPF.Infrastructure.KeyBindingsModel.ConfigData configData, ref uint maskCounter)
        {
            // Circle and sector ids start at 1 and are shared across the whole menu tree.
            int circleIndex = 1, sectorIndex = 1;

            if (configData == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: ConfigData is NULL (error, skip saving config file)");
                return false;
            }

            if (((configData.OverlayMenu?.Menu?.Sectors == null) || (configData.OverlayMenu.Menu.Sectors.Count == 0) ) || !configData.OverlayMenu.IsNonDefalut())
                return true;

            reWASDConfigJSON_3_0.RewasdJson json = JsonGet(true);
            if (json == null)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: json object is NULL (error, skip saving config file)");
                return false;
            }

            json.RadialMenuCircles ??= new System.Collections.Generic.List<reWASDConfigJSON_3_0.RadialMenuCircleJson>();
            json.RadialMenuSectors ??= new System.Collections.Generic.List<reWASDConfigJSON_3_0.RadialMenuSectorJson>();
            // The lists are cleared before rebuilding so repeated writes do not pile up entries;
            // the early return above leaves them untouched.
            json.RadialMenuCircles.Clear();
            json.RadialMenuSectors.Clear();

            // -1 marks that no shift layer was found; the write fails when it remains -1.
            int radialMenuShiftIndex = -1;
            var baseXbBindingCollection = configData.GetRadialMenuBaseXbBindingCollection();
            if (baseXbBindingCollection != null)
            {
                radialMenuShiftIndex = baseXbBindingCollection.ShiftModificatorNum;
            }
            if (radialMenuShiftIndex == -1)
            {
                Tracer.TraceWrite("reWASDconfigWrapperJSON_3.0_write: unable to get overlay layer index (error, skip saving config file)");
                return false;
            }

            // maskCounter carries on from the mask numbers already used by earlier writing.
            AddNewRadialMenuCircle(ref json, configData.OverlayMenu.Menu, ref circleIndex, ref sectorIndex, ref maskCounter, radialMenuShiftIndex, true);
            return true;
        }

    }
}
