/*
 * Holds the mask items of one configuration as a list and keeps each item's MaskId in step with
 * its position. Add assigns ids to new items, and Remove renumbers the items after the removed
 * one. Other members mark items whose condition bitmasks repeat, find an item with matching
 * conditions, and gather the distinct keyboard scan codes or gamepad buttons that any item's
 * conditions use. Dispose releases the items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.JsonConverters;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;

/// <summary>
/// Serialization goes through MaskItemCollectionConverter rather than the default list handling.
/// </summary>
[JsonConverter(typeof(MaskItemCollectionConverter))]
public class MaskItemCollection : List<MaskItem>, IDisposable
{
    // Variables
    public AssociatedControllerButtonContainer AssociatedControllerButtonContainer { get; set; } = new AssociatedControllerButtonContainer();
    public ConfigData ConfigData { get; set; }
    public int ShiftModificatorNum { get; set; }

    // Constructors
    public MaskItemCollection() { }
    public MaskItemCollection(ConfigData configData, int shiftModificatorNum)
    {
        ConfigData = configData;
        ShiftModificatorNum = shiftModificatorNum;
    }

    // Public methods
    public void Dispose()
    {
        // The config reference is dropped before each item is disposed, but the items stay in the
        // list.
        ConfigData = null;

        foreach(MaskItem maskItem in this)
        {
            maskItem.Dispose();
        }
    }
    public void ValidateIsDuplicateToAnotherForChildren()
    {
        // Flags are reset first so an item that is no longer a duplicate loses its earlier mark.
        ForEach(t => t.IsDuplicateToAnother = false);

        List<MaskItemBitMaskWrapper> wrapperList = new();

        foreach(MaskItem maskItem in from i in this select i)
        {
            // Items without a bitmask wrapper are skipped and keep the flag false.
            if (maskItem.MaskConditions.MaskItemBitMaskWrapper == null)
            {
                continue;
            }

            // The first item with a given wrapper stays unflagged and each later one that equals
            // it under the non-exact comparison is marked. For wrappers A, B, A, only the third
            // item is flagged.
            if (!wrapperList.Exists(x => x.Equals(maskItem.MaskConditions.MaskItemBitMaskWrapper, exactMatch: false)))
            {
                wrapperList.Add(maskItem.MaskConditions.MaskItemBitMaskWrapper);
            }
            else
            {
                maskItem.IsDuplicateToAnother = true;
            }
        }
    }
    /// <summary>
    /// This hides List.Remove rather than overriding it, so a call through a List&lt;MaskItem&gt;
    /// reference skips the renumbering.
    /// </summary>
    public new bool Remove(MaskItem item)
    {
        if (Contains(item))
        {
            // Ids are taken to equal index plus one. Removing id 2 from ids 1, 2, 3 starts at
            // index 2 and changes the last id from 3 to 2.
            for(int i = item.MaskId; i < Count; i++)
            {
                this[i].MaskId--;
            }

            return base.Remove(item);
        }

        return false;
    }
    public new void Add(MaskItem item)
    {
        // A MaskId of -1 marks an item with no id yet. It becomes Count + 1, so the third item
        // added gets id 3.
        if (item.MaskId == -1)
        {
            item.MaskId = Count + 1;
        }

        base.Add(item);
    }
    /// <summary>
    /// Returns the first item whose conditions match, or null when none does.
    /// </summary>
    public MaskItem FindSimilarMaskItem(MaskItem maskItem) => this.FirstOrDefault(item => item.MaskConditions.Matches(maskItem.MaskConditions));
    public List<KeyScanCodeV2> GetAllUniqueKeyboardKeyScanCodes()
    {
        List<KeyScanCodeV2> keyScanCodeList = new();

        foreach (MaskItem maskItem in this)
        {
            List<MaskItemCondition> items = maskItem.MaskConditions.GetRelevantKeyboardItemsCollection().ToList();

            if (items.Count == 0)
                continue;

            // Codes are kept in order of first appearance, and each one is added only once,
            // checked by the list's Contains.
            foreach (MaskItemCondition mi in items.Where(miKeyScanCode => !keyScanCodeList.Contains(miKeyScanCode.KeyScanCode)))
            {
                keyScanCodeList.Add(mi.KeyScanCode);
            }
        }

        return keyScanCodeList;
    }
    public List<KeyScanCodeV2> GetAllUniqueKeyboardKeyScanCodes(byte controllerFamilyIndex, KeyScanCodeCategory keyScanCodeCategory)
    {
        List<KeyScanCodeV2> keyScanCodeList = new();

        foreach (MaskItem maskItem in this)
        {
            // The controller family index and category are handed on to the conditions, which do
            // the filtering.
            List<MaskItemCondition> items = maskItem.MaskConditions.GetRelevantKeyboardItemsCollection(controllerFamilyIndex, keyScanCodeCategory).ToList();

            if (items.Count == 0)
                continue;

            foreach (MaskItemCondition mi in items.Where(miKeyScanCode => !keyScanCodeList.Contains(miKeyScanCode.KeyScanCode)))
            {
                keyScanCodeList.Add(mi.KeyScanCode);
            }
        }

        return keyScanCodeList;
    }
    public List<GamepadButton> GetAllUniqueGamepadButtons()
    {
        List<GamepadButton> gamepadButtonList = new();

        foreach (MaskItem maskItem in this)
        {
            List<MaskItemCondition> items = maskItem.MaskConditions.GetRelevantGamepadItemsCollection().ToList();

            if (items.Count == 0)
                continue;

            // Duplicate buttons are dropped in the same way as the scan codes above. An empty
            // collection returns an empty list.
            foreach (MaskItemCondition mi in items.Where(miGamepadButton => !gamepadButtonList.Contains(miGamepadButton.GamepadButton)))
            {
                gamepadButtonList.Add(mi.GamepadButton);
            }
        }

        return gamepadButtonList;
    }
    public List<GamepadButton> GetAllUniqueGamepadButtons(byte controllerFamilyIndex)
    {
        List<GamepadButton> gamepadButtonList = new();

        foreach (MaskItem maskItem in this)
        {
            List<MaskItemCondition> items = maskItem.MaskConditions.GetRelevantGamepadItemsCollection(controllerFamilyIndex).ToList();

            if (items.Count == 0)
                continue;

            foreach (MaskItemCondition mi in items.Where(miGamepadButton => !gamepadButtonList.Contains(miGamepadButton.GamepadButton)))
            {
                gamepadButtonList.Add(mi.GamepadButton);
            }
        }

        return gamepadButtonList;
    }
}
