/*
 * Compiles the trackpad handling for one controller profile into a single looping macro, then
 * hands per-layer zone and convert-to-virtual work to other compilers. The first loop builds one
 * length-chained section per layer. Each section resets that layer's eight virtual analog buttons
 * and emits the byte blocks that feed the trackpad, tap, click and finger buttons. The same loop
 * records which layers need analog convert-to-virtual, virtual-stick or flick-stick handling.
 * After the loop come special-mode and tap-to-base blocks and a backward jump, and the result is
 * stored with AddCustomMacrosToList. A second pass over the layers runs the zone compilers, and
 * the final calls use layer lists gathered by both passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
    /// <summary>
    /// Returns false as soon as any allocation or sub-compile fails, after writing a trace line.
    /// Returns true once every stage has run. The ref arguments are shared with the called
    /// compilers: currentVirtualGlobalButtonIndex goes to every button lookup, and the macro
    /// counters, size error and slot list go to every macro submission. On a false return, earlier
    /// changes to these ref arguments are left as they are; nothing here undoes them. Layer 0 is
    /// the main binding collection, and layer n reads ShiftXBBindingCollections[n - 1].
    /// </summary>
    private static bool CompileGamepadTrackPadVirtualGlobalButtonManager(
      int layerTotal,
      ref uint currentVirtualGlobalButtonIndex,
      MainXBBindingCollection bindingCollection,
      ref VirtualGlobalButtons virtualGlobalButtons,
      ControllerTypeEnum controllerType,
      ushort controllerIndexBitmask,
      ref REWASD_CONTROLLER_PROFILE controllerProfile,
      ref uint macroCounter,
      ref uint totalMacroSizeError,
      ref List<byte[]> slotMacroList,
      ref uint currentMacroIndex)
    {
      // Controller types with no trackpad get false before any virtual button is looked up or any
      // macro is built.
      if (!IsAnyTrackPadAllowed(controllerType))
        return false;
      // Receives, in order, four parts per layer followed by the trailing blocks. The jump offset
      // is computed over the list, so every byte that should loop must be added before the jump is
      // appended.
      List<byte[]> macroParts = new List<byte[]>();
      // Unlike the other layer lists, this one is filled only in the second loop. That is why the
      // TrackPad1 direction convert-to-virtual compile must come after that loop.
      List<int> trackPad1ConvertToVirtualLayers = new List<int>();
      // The lists below are filled in the first loop and used only after the looping macro is
      // assembled. They are passed to CompileSpecialModeVirtualGlobalAnalogButton, except for the
      // trackpad-2 click list, which is filled in the second loop.
      List<int> trackPad2AnalogConvertToVirtualLayers = new List<int>();
      List<int> trackPad2ClickConvertToVirtualLayers = new List<int>();
      // Layers can enter a virtual-stick list from either the virtual-stick inheritance check or
      // the flick-stick inheritance check, so the same index can appear twice.
      List<int> trackPad1VirtualStickLayers = new List<int>();
      List<int> trackPad1FlickStickLayers = new List<int>();
      List<int> trackPad2VirtualStickLayers = new List<int>();
      List<int> trackPad2FlickStickLayers = new List<int>();
      // Both Init calls run before the per-layer button lookups. A failure in either aborts before
      // any macro is submitted by this method.
      if (!InitTrackPadVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerType, controllerIndexBitmask))
      {
        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: InitTrackPadVirtualGlobalButtons failed", false);
        return false;
      }
      if (!InitTrackPadZonesVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerType, controllerIndexBitmask))
      {
        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: InitTrackPadZonesVirtualGlobalButtons failed", false);
        return false;
      }
      // The physical one-finger and two-finger buttons are looked up once, outside the layer loop,
      // with a fixed layer argument. Every Sony-style layer body therefore refers to the same pair
      // of button indices.
      VirtualGlobalAnalogButton oneFingerButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.PhysicalTouchOneFinger, (byte) 30, true);
      if (oneFingerButton == null || !oneFingerButton.IsValid())
      {
        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalButton PhysicalTouchOneFinger LayerConvertToVirtual failed.", false);
        return false;
      }
      VirtualGlobalAnalogButton twoFingersButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.PhysicalTouchTwoFingers, (byte) 30, true);
      if (twoFingersButton == null || !twoFingersButton.IsValid())
      {
        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalButton PhysicalTouchTwoFingers LayerConvertToVirtual failed.", false);
        return false;
      }
      // Reused for each layer and cleared at the top of each pass, so the reset block only covers
      // the eight buttons of the current layer.
      List<VirtualGlobalAnalogButton> layerButtons = new List<VirtualGlobalAnalogButton>();
      // One section per layer. The loop index is cast to a byte wherever it is written into the
      // macro or passed as a layer, so values above 255 wrap.
      for (int index = 0; index < layerTotal; ++index)
      {
        layerButtons.Clear();
        VirtualGlobalAnalogButton trackPad1Button = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1, (byte) index, true);
        VirtualGlobalAnalogButton trackPad1TapButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Tap, (byte) index, true);
        VirtualGlobalAnalogButton trackPad2Button = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2, (byte) index, true);
        VirtualGlobalAnalogButton trackPad2TapButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Tap, (byte) index, true);
        VirtualGlobalAnalogButton trackPad2ClickButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Click, (byte) index, true);
        VirtualGlobalAnalogButton trackPad1OneFingerButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1OneVirtualFinger, (byte) index, true);
        VirtualGlobalAnalogButton trackPad2OneFingerButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2OneVirtualFinger, (byte) index, true);
        VirtualGlobalAnalogButton twoVirtualFingersButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPadsTwoVirtualFingers, (byte) index, true);
        // All eight per-layer buttons must exist and be valid. If any one fails, the whole compile
        // stops, even for pads the controller type does not allow.
        if (trackPad1Button == null || !trackPad1Button.IsValid() || trackPad1TapButton == null || !trackPad1TapButton.IsValid() || trackPad2Button == null || !trackPad2Button.IsValid() || trackPad2TapButton == null || !trackPad2TapButton.IsValid() || trackPad2ClickButton == null || !trackPad2ClickButton.IsValid() || trackPad1OneFingerButton == null || !trackPad1OneFingerButton.IsValid() || trackPad2OneFingerButton == null || !trackPad2OneFingerButton.IsValid() || twoVirtualFingersButton == null || !twoVirtualFingersButton.IsValid())
        {
          Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed", false);
          return false;
        }
        layerButtons.Add(trackPad1Button);
        layerButtons.Add(trackPad1TapButton);
        layerButtons.Add(trackPad2Button);
        layerButtons.Add(trackPad2TapButton);
        layerButtons.Add(trackPad2ClickButton);
        layerButtons.Add(trackPad1OneFingerButton);
        layerButtons.Add(trackPad2OneFingerButton);
        layerButtons.Add(twoVirtualFingersButton);
        // The last two bytes of each 5-byte header are placeholders. After the body is built they
        // are set to the little-endian length of the part that follows: layerHeader holds the
        // length of layerSelect, and layerSelect holds the length of resetBlock.
        byte[] layerHeader = new byte[5]
        {
          (byte) 208,
          (byte) 10,
          (byte) 0,
          (byte) 0,
          (byte) 0
        };
        // Byte 2 carries the layer number. For example, layer 3 gives 208, 1, 3 followed by the
        // two length bytes.
        byte[] layerSelect = new byte[5]
        {
          (byte) 208,
          (byte) 1,
          (byte) index,
          (byte) 0,
          (byte) 0
        };
        // The reset bytes for this layer's eight buttons are followed by a 3-byte tail. The two
        // zero bytes of that tail are overwritten below with the length of layerBody. This works
        // because resetBlock's final two bytes are exactly those of the tail.
        List<byte[]> resetParts = new List<byte[]>()
        {
          CompileVirtualGlobalAnalogButtonReset(ref layerButtons),
          new byte[3]{ (byte) 6, (byte) 0, (byte) 0 }
        };
        byte[] resetBlock = resetParts.SelectMany<byte[], byte>((Func<byte[], IEnumerable<byte>>) (x => (IEnumerable<byte>) x)).ToArray<byte>();
        // The analog-mode flag is read from the current layer's trackpad-2 group, but the four
        // directions passed to TrackPadCheckConvertToVirtual come from the main group together
        // with the layer number. The layer is recorded if any one direction qualifies.
        if ((index == 0 ? bindingCollection.Touchpad2DirectionalGroup : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup).TouchpadAnalogMode && (TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad2DirectionalGroup.UpDirection, index) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad2DirectionalGroup.DownDirection, index) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad2DirectionalGroup.LeftDirection, index) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad2DirectionalGroup.RightDirection, index)))
          trackPad2AnalogConvertToVirtualLayers.Add(index);
        // For shift layers, the shift group is passed only when index - 1 is within
        // ShiftXBBindingCollections. Otherwise null is passed, and layer 0 always gets null.
        if (IsSteamTrackpadInheritVirtualStickFromMainToShift(index, bindingCollection.Touchpad1DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad1DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup))
          trackPad1VirtualStickLayers.Add(index);
        if (IsSteamTrackpadInheritVirtualStickFromMainToShift(index, bindingCollection.Touchpad2DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad2DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup))
          trackPad2VirtualStickLayers.Add(index);
        // When the main-to-shift flick-stick inheritance holds, the layer also counts as a
        // virtual-stick layer. It is a flick-stick layer only if the main group is bound to flick
        // stick. Otherwise the shift group's own flick-stick binding decides.
        if (IsSteamTrackpadInheritFlickStickFromMainToShift(index, bindingCollection.Touchpad1DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad1DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup))
        {
          trackPad1VirtualStickLayers.Add(index);
          if (bindingCollection.Touchpad1DirectionalGroup.IsBoundToFlickStick)
            trackPad1FlickStickLayers.Add(index);
        }
        else if (index > 0 && index - 1 < bindingCollection.ShiftXBBindingCollections.Count && bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.IsBoundToFlickStick)
          trackPad1FlickStickLayers.Add(index);
        if (IsSteamTrackpadInheritFlickStickFromMainToShift(index, bindingCollection.Touchpad2DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad2DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup))
        {
          trackPad2VirtualStickLayers.Add(index);
          if (bindingCollection.Touchpad2DirectionalGroup.IsBoundToFlickStick)
            trackPad2FlickStickLayers.Add(index);
        }
        else if (index > 0 && index - 1 < bindingCollection.ShiftXBBindingCollections.Count && bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.IsBoundToFlickStick)
          trackPad2FlickStickLayers.Add(index);
        // Collects this layer's body blocks in emission order. They are flattened into layerBody
        // after all trackpad-specific parts are added.
        List<byte[]> layerParts = new List<byte[]>();
        // Sony-style and engine touchpads get fixed blocks that address the buttons directly. All
        // other allowed trackpads go through the conversion, optional virtual-stick and filter
        // path in the else branch.
        if (IsTrackPad1Allowed(controllerType))
        {
          if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
          {
            // The controller bitmask is written four times as low then high byte. For example,
            // bitmask 0x0102 gives 2, 1. The trackpad-1 and trackpad-1-tap button indices are each
            // written twice in the same two-byte form.
            layerParts.Add(new byte[77]
            {
              (byte) 150,
              (byte) 33,
              (byte) 0,
              (byte) 0,
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 14,
              (byte) 0,
              (byte) 4,
              (byte) 0,
              (byte) 152,
              (byte) 33,
              (byte) 1,
              (byte) 0,
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 12,
              (byte) 0,
              (byte) 4,
              (byte) 0,
              (byte) 152,
              (byte) 33,
              (byte) 1,
              (byte) 0,
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 15,
              (byte) 0,
              (byte) 4,
              (byte) 0,
              (byte) 152,
              (byte) 33,
              (byte) 1,
              (byte) 0,
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 13,
              (byte) 0,
              (byte) 4,
              (byte) 0,
              (byte) 152,
              (byte) 33,
              (byte) 1,
              (byte) 0,
              (byte) 174,
              (byte) 33,
              (byte) 0,
              (byte) 0,
              (byte) 13,
              (byte) 0,
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex / 256U),
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex / 256U),
              (byte) 6,
              (byte) 10,
              (byte) 0,
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex / 256U),
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex / 256U)
            });
            // Two 20-byte halves of identical layout: the first refers to the physical one-finger
            // button and the second to the two-finger button. Each half carries the controller
            // bitmask and the button index twice.
            layerParts.Add(new byte[40]
            {
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 32,
              (byte) 0,
              (byte) 8,
              (byte) 0,
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) oneFingerButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) oneFingerButton.VirtualGlobalButtonIndex / 256U),
              (byte) 6,
              (byte) 5,
              (byte) 0,
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) oneFingerButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) oneFingerButton.VirtualGlobalButtonIndex / 256U),
              (byte) 31,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 33,
              (byte) 0,
              (byte) 8,
              (byte) 0,
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) twoFingersButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) twoFingersButton.VirtualGlobalButtonIndex / 256U),
              (byte) 6,
              (byte) 5,
              (byte) 0,
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) twoFingersButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) twoFingersButton.VirtualGlobalButtonIndex / 256U)
            });
          }
          else
          {
            // Controller types where IsSteamDeck is true get their block from
            // ConvertSteamDeckTrackpadToSteamTrackpad. Other types get a 6-byte block of the
            // controller bitmask and three fixed bytes.
            layerParts.Add(controllerType.IsSteamDeck() ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, (byte) 83, (byte) 84, (byte) 2, (byte) 3) : new byte[6]
            {
              (byte) 52,
              (byte) ((uint) controllerIndexBitmask % 256U),
              (byte) ((uint) controllerIndexBitmask / 256U),
              (byte) 83,
              (byte) 84,
              (byte) 89
            });
            if (controllerType.IsAnySteam())
            {
              // Only when the layer uses a virtual stick, either its own or one inherited from the
              // main layer, is the optional 32-byte block considered below.
              if (IsSteamTrackpadVirtualStickOrInheritVirtualStickFromMain(index, bindingCollection.Touchpad1DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad1DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup))
              {
                // XLow is taken from the shift group when index - 1 is in range, and from the main
                // group otherwise.
                ushort xLow = index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? bindingCollection.Touchpad1DirectionalGroup.XLow : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.XLow;
                // A zero XLow emits nothing. Any other value is written little-endian into bytes
                // 20 and 21. For example, XLow 1000 becomes 232, 3.
                if (xLow > (ushort) 0)
                  layerParts.Add(new byte[32]
                  {
                    (byte) 182,
                    (byte) 32,
                    (byte) 83,
                    (byte) 182,
                    (byte) 33,
                    (byte) 84,
                    (byte) 164,
                    (byte) 32,
                    byte.MaxValue,
                    (byte) 127,
                    (byte) 164,
                    (byte) 33,
                    byte.MaxValue,
                    (byte) 127,
                    (byte) 222,
                    (byte) 32,
                    (byte) 33,
                    (byte) 89,
                    (byte) 170,
                    (byte) 89,
                    (byte) ((uint) xLow % 256U),
                    (byte) ((uint) xLow / 256U),
                    (byte) 8,
                    (byte) 0,
                    (byte) 150,
                    (byte) 83,
                    (byte) 0,
                    (byte) 0,
                    (byte) 150,
                    (byte) 84,
                    (byte) 0,
                    (byte) 0
                  });
              }
              // IsAnySteam gates the block above, but this filter is added only when IsSteam also
              // holds.
              if (controllerType.IsSteam())
                layerParts.Add(FilterSteamLeftTrackPad(controllerType, (byte) 83, (byte) 84, (byte) 81));
            }
            // Common tail for the non-Sony trackpad-1 path. It embeds the trackpad-1 and
            // trackpad-1-tap button indices twice each, with the same byte layout as the end of
            // the Sony 77-byte block.
            layerParts.Add(new byte[39]
            {
              (byte) 150,
              (byte) 89,
              (byte) 0,
              (byte) 0,
              (byte) 183,
              (byte) 89,
              (byte) 83,
              (byte) 183,
              (byte) 89,
              (byte) 84,
              (byte) 174,
              (byte) 89,
              (byte) 0,
              (byte) 0,
              (byte) 13,
              (byte) 0,
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex / 256U),
              (byte) 90,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex / 256U),
              (byte) 6,
              (byte) 10,
              (byte) 0,
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex / 256U),
              (byte) 91,
              (byte) 0,
              (byte) 0,
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex % 256U),
              (byte) ((uint) trackPad1TapButton.VirtualGlobalButtonIndex / 256U)
            });
          }
        }
        // Trackpad 2 follows the same pattern as the non-Sony trackpad-1 path, using its own fixed
        // byte values. It then adds a click block and the optional two-pad combination.
        if (IsTrackPad2Allowed(controllerType))
        {
          // The IsSteamDeck choice works as for trackpad 1: either the conversion helper or a
          // 6-byte block with the controller bitmask.
          layerParts.Add(controllerType.IsSteamDeck() ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, (byte) 94, (byte) 95, (byte) 5, (byte) 6) : new byte[6]
          {
            (byte) 53,
            (byte) ((uint) controllerIndexBitmask % 256U),
            (byte) ((uint) controllerIndexBitmask / 256U),
            (byte) 94,
            (byte) 95,
            (byte) 100
          });
          if (controllerType.IsAnySteam())
          {
            if (IsSteamTrackpadVirtualStickOrInheritVirtualStickFromMain(index, bindingCollection.Touchpad2DirectionalGroup, index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? (Touchpad2DirectionalGroup) null : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup))
            {
              ushort xLow = index <= 0 || index - 1 >= bindingCollection.ShiftXBBindingCollections.Count ? bindingCollection.Touchpad2DirectionalGroup.XLow : bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.XLow;
              if (xLow > (ushort) 0)
                layerParts.Add(new byte[32]
                {
                  (byte) 182,
                  (byte) 32,
                  (byte) 94,
                  (byte) 182,
                  (byte) 33,
                  (byte) 95,
                  (byte) 164,
                  (byte) 32,
                  byte.MaxValue,
                  (byte) 127,
                  (byte) 164,
                  (byte) 33,
                  byte.MaxValue,
                  (byte) 127,
                  (byte) 222,
                  (byte) 32,
                  (byte) 33,
                  (byte) 100,
                  (byte) 170,
                  (byte) 100,
                  (byte) ((uint) xLow % 256U),
                  (byte) ((uint) xLow / 256U),
                  (byte) 8,
                  (byte) 0,
                  (byte) 150,
                  (byte) 94,
                  (byte) 0,
                  (byte) 0,
                  (byte) 150,
                  (byte) 95,
                  (byte) 0,
                  (byte) 0
                });
            }
            if (controllerType.IsSteam())
              layerParts.Add(FilterSteamRightTrackPad(controllerType, (byte) 94, (byte) 95, (byte) 92));
          }
          // Embeds the trackpad-2 and trackpad-2-tap button indices twice each. Its layout matches
          // the trackpad-1 tail.
          layerParts.Add(new byte[39]
          {
            (byte) 150,
            (byte) 100,
            (byte) 0,
            (byte) 0,
            (byte) 183,
            (byte) 100,
            (byte) 94,
            (byte) 183,
            (byte) 100,
            (byte) 95,
            (byte) 174,
            (byte) 100,
            (byte) 0,
            (byte) 0,
            (byte) 13,
            (byte) 0,
            (byte) 90,
            (byte) 0,
            (byte) 0,
            (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex % 256U),
            (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex / 256U),
            (byte) 90,
            (byte) 0,
            (byte) 0,
            (byte) ((uint) trackPad2TapButton.VirtualGlobalButtonIndex % 256U),
            (byte) ((uint) trackPad2TapButton.VirtualGlobalButtonIndex / 256U),
            (byte) 6,
            (byte) 10,
            (byte) 0,
            (byte) 91,
            (byte) 0,
            (byte) 0,
            (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex % 256U),
            (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex / 256U),
            (byte) 91,
            (byte) 0,
            (byte) 0,
            (byte) ((uint) trackPad2TapButton.VirtualGlobalButtonIndex % 256U),
            (byte) ((uint) trackPad2TapButton.VirtualGlobalButtonIndex / 256U)
          });
          // Built as a zeroed template and then patched. Bytes 1 and 2 get the controller bitmask,
          // byte 3 depends on IsSteamDeck, and bytes 10–11 and 18–19 get the trackpad-2 click
          // button index.
          byte[] clickBlock = new byte[20]
          {
            (byte) 30,
            (byte) 0,
            (byte) 0,
            (byte) 0,
            (byte) 0,
            (byte) 8,
            (byte) 0,
            (byte) 91,
            (byte) 0,
            (byte) 0,
            (byte) 0,
            (byte) 0,
            (byte) 6,
            (byte) 5,
            (byte) 0,
            (byte) 90,
            (byte) 0,
            (byte) 0,
            (byte) 0,
            (byte) 0
          };
          clickBlock[1] = (byte) ((uint) controllerIndexBitmask % 256U);
          clickBlock[2] = (byte) ((uint) controllerIndexBitmask / 256U);
          // The only difference between controller types in this block is this single byte: 25
          // when IsSteamDeck holds, and 9 otherwise.
          clickBlock[3] = controllerType.IsSteamDeck() ? (byte) 25 : (byte) 9;
          clickBlock[10] = (byte) ((uint) trackPad2ClickButton.VirtualGlobalButtonIndex % 256U);
          clickBlock[11] = (byte) ((uint) trackPad2ClickButton.VirtualGlobalButtonIndex / 256U);
          clickBlock[18] = (byte) ((uint) trackPad2ClickButton.VirtualGlobalButtonIndex % 256U);
          clickBlock[19] = (byte) ((uint) trackPad2ClickButton.VirtualGlobalButtonIndex / 256U);
          layerParts.Add(clickBlock);
          // Decides whether TrackPad1 and TrackPad2 are combined into TrackPadsTwoVirtualFingers
          // for this layer. This step sits inside the trackpad-2 branch, so it never runs when
          // trackpad 2 is not allowed.
          if (index == 0)
          {
            if (bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad)
              layerParts.Add(CompileAndVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>()
              {
                VirtualGlobalAnalogButtonEnum.TrackPad1,
                VirtualGlobalAnalogButtonEnum.TrackPad2
              }, VirtualGlobalAnalogButtonEnum.TrackPadsTwoVirtualFingers, ref virtualGlobalButtons, controllerIndexBitmask, index));
          }
          else
          {
            // A shift layer counts as bound when its own group is bound to the DS4 touchpad. It
            // also counts when the main group is bound and the shift group is in analog mode, has
            // no virtual mapping in any direction and is not unmapped.
            bool trackPad1BoundToTouchpad = bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.IsBoundToDS4Touchpad || bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad1DirectionalGroup.IsUnmapped;
            bool trackPad2BoundToTouchpad = bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.IsBoundToDS4Touchpad || bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[index - 1].Touchpad2DirectionalGroup.IsUnmapped;
            if (trackPad1BoundToTouchpad & trackPad2BoundToTouchpad)
              layerParts.Add(CompileAndVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>()
              {
                VirtualGlobalAnalogButtonEnum.TrackPad1,
                VirtualGlobalAnalogButtonEnum.TrackPad2
              }, VirtualGlobalAnalogButtonEnum.TrackPadsTwoVirtualFingers, ref virtualGlobalButtons, controllerIndexBitmask, index));
          }
        }
        // The last two bytes are placeholders that are set below to the length of twoFingersBlock.
        byte[] twoFingersHeader = new byte[23]
        {
          (byte) 30,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) twoVirtualFingersButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) twoVirtualFingersButton.VirtualGlobalButtonIndex / 256U),
          (byte) 3,
          (byte) 0,
          (byte) 6,
          (byte) 13,
          (byte) 0,
          (byte) 91,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex / 256U),
          (byte) 91,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex / 256U),
          (byte) 6,
          (byte) 0,
          (byte) 0
        };
        // Two 20-byte halves with the same layout as the physical-finger block. One half pairs
        // trackpad 1 with its one-finger button, and the other pairs trackpad 2 with its
        // one-finger button. This block is emitted for every layer, whichever pads are allowed.
        byte[] twoFingersBlock = new byte[40]
        {
          (byte) 31,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad1Button.VirtualGlobalButtonIndex / 256U),
          (byte) 8,
          (byte) 0,
          (byte) 90,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex / 256U),
          (byte) 6,
          (byte) 5,
          (byte) 0,
          (byte) 91,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad1OneFingerButton.VirtualGlobalButtonIndex / 256U),
          (byte) 31,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad2Button.VirtualGlobalButtonIndex / 256U),
          (byte) 8,
          (byte) 0,
          (byte) 90,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex / 256U),
          (byte) 6,
          (byte) 5,
          (byte) 0,
          (byte) 91,
          (byte) 0,
          (byte) 0,
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex % 256U),
          (byte) ((uint) trackPad2OneFingerButton.VirtualGlobalButtonIndex / 256U)
        };
        // Stores the length of twoFingersBlock little-endian. With the fixed 40-byte block these
        // bytes are always 40 and 0.
        twoFingersHeader[twoFingersHeader.Length - 2] = (byte) (twoFingersBlock.Length % 256);
        twoFingersHeader[twoFingersHeader.Length - 1] = (byte) (twoFingersBlock.Length / 256);
        layerParts.Add(twoFingersHeader);
        layerParts.Add(twoFingersBlock);
        if (index == 0)
        {
          // Added only in layer 0's body. It applies when, for either pad, the main group is not
          // bound to the DS4 touchpad but at least one shift layer's group is.
          if (!bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && ((IEnumerable<ShiftXBBindingCollection>) bindingCollection.ShiftXBBindingCollections).Any<ShiftXBBindingCollection>((Func<ShiftXBBindingCollection, bool>) (x => x.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad)) || !bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad && ((IEnumerable<ShiftXBBindingCollection>) bindingCollection.ShiftXBBindingCollections).Any<ShiftXBBindingCollection>((Func<ShiftXBBindingCollection, bool>) (x => x.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad)))
            layerParts.Add(new byte[28]
            {
              (byte) 209,
              (byte) 38,
              GetFirstNonZeroBit(controllerIndexBitmask),
              (byte) 23,
              (byte) 0,
              (byte) 207,
              (byte) 38,
              GetFirstNonZeroBit(controllerIndexBitmask),
              (byte) 150,
              (byte) 33,
              (byte) 0,
              (byte) 0,
              (byte) 139,
              (byte) 0,
              (byte) 128,
              (byte) 33,
              (byte) 140,
              (byte) 0,
              (byte) 128,
              (byte) 33,
              (byte) 137,
              (byte) 0,
              (byte) 128,
              (byte) 33,
              (byte) 138,
              (byte) 0,
              (byte) 128,
              (byte) 33
            });
        }
        // The layer's parts are flattened in insertion order, so the order of the Add calls above
        // is the byte order of the body.
        byte[] layerBody = layerParts.SelectMany<byte[], byte>((Func<byte[], IEnumerable<byte>>) (x => (IEnumerable<byte>) x)).ToArray<byte>();
        // These patches form a length chain: each part ends with the little-endian size of the
        // next part. For example, a 300-byte layerBody sets resetBlock's last two bytes to 44 and
        // 1. layerSelect is always 5 bytes, so layerHeader always ends 5, 0.
        layerHeader[layerHeader.Length - 2] = (byte) (layerSelect.Length % 256);
        layerHeader[layerHeader.Length - 1] = (byte) (layerSelect.Length / 256);
        layerSelect[layerSelect.Length - 2] = (byte) (resetBlock.Length % 256);
        layerSelect[layerSelect.Length - 1] = (byte) (resetBlock.Length / 256);
        resetBlock[resetBlock.Length - 2] = (byte) (layerBody.Length % 256);
        resetBlock[resetBlock.Length - 1] = (byte) (layerBody.Length / 256);
        // The four parts must be appended in this order, because each part's trailing length
        // describes the part directly after it.
        macroParts.Add(layerHeader);
        macroParts.Add(layerSelect);
        macroParts.Add(resetBlock);
        macroParts.Add(layerBody);
      }
      // The analog convert-to-virtual and virtual-stick blocks are appended even when their layer
      // lists are empty. Flick-stick blocks are appended only when at least one layer was
      // recorded.
      macroParts.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad2, ref virtualGlobalButtons, controllerIndexBitmask, ref trackPad2AnalogConvertToVirtualLayers, 30));
      macroParts.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad1, ref virtualGlobalButtons, controllerIndexBitmask, ref trackPad1VirtualStickLayers, 50));
      macroParts.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad2, ref virtualGlobalButtons, controllerIndexBitmask, ref trackPad2VirtualStickLayers, 50));
      if (trackPad1FlickStickLayers.Count > 0)
        macroParts.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad1, ref virtualGlobalButtons, controllerIndexBitmask, ref trackPad1FlickStickLayers, 40));
      if (trackPad2FlickStickLayers.Count > 0)
        macroParts.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad2, ref virtualGlobalButtons, controllerIndexBitmask, ref trackPad2FlickStickLayers, 40));
      // This check always passes here, because the method returned at the start for controller
      // types with no trackpad. Tap-to-base blocks follow for trackpad 1 and, when trackpad 2 is
      // allowed, for trackpad 2.
      if (IsAnyTrackPadAllowed(controllerType))
      {
        macroParts.Add(CompileVirtualGlobalAnalogButtonToBase(layerTotal, ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad1Tap, GamepadButton.BTN_TRACKPAD_1_TAP, ref virtualGlobalButtons, controllerType, controllerIndexBitmask));
        if (IsTrackPad2Allowed(controllerType))
          macroParts.Add(CompileVirtualGlobalAnalogButtonToBase(layerTotal, ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.TrackPad2Tap, GamepadButton.BTN_TRACKPAD_2_TAP, ref virtualGlobalButtons, controllerType, controllerIndexBitmask));
      }
      // Appended before the size is measured, so its three bytes are included in the jump
      // distance.
      byte[] loopEnd = new byte[3]
      {
        (byte) 20,
        (byte) 4,
        (byte) 0
      };
      macroParts.Add(loopEnd);
      // Total byte count of every part so far, from the first layer header through loopEnd.
      int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macroParts, 0, macroParts.Count);
      // The three extra bytes are the jump's own length, so the offset spans the whole macro
      // including the jump. For example, a total of 1000 gives -1003.
      int jumpOffset = -listRangeElementsTotalSize - 3;
      // Splits the negative offset into its low 16 bits in two's complement. For -1003, that is
      // 0xFC15, stored as 21 then 252. Offsets beyond the 16-bit range keep only these low bytes.
      byte offsetLow = (byte) (jumpOffset & (int) byte.MaxValue);
      byte offsetHigh = (byte) (jumpOffset >> 8 & (int) byte.MaxValue);
      byte[] jumpBack = new byte[3]
      {
        (byte) 6,
        offsetLow,
        offsetHigh
      };
      macroParts.Add(jumpBack);
      // The final macro is every part in list order, ending with the 3-byte jump.
      byte[] compiledMacro = macroParts.SelectMany<byte[], byte>((Func<byte[], IEnumerable<byte>>) (x => (IEnumerable<byte>) x)).ToArray<byte>();
      if (compiledMacro.Length != 0)
      {
        byte[] compiledDataList = new byte[1];
        // This submission is the single point where the looping macro enters the profile and slot
        // list. A false result is treated as a size error and aborts before any zone compile runs.
        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte) 0, ref compiledMacro, ref compiledDataList, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 0, (byte) 202, (byte) 0, (byte) 0, 0U, true, "skip"))
        {
          Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: TotalMacroSizeError!", false);
          return false;
        }
      }
      // Second pass over the layers, run after the looping macro is stored. Each layer picks the
      // main group for layer 0 and ShiftXBBindingCollections[layer - 1] otherwise.
      for (int layer = 0; layer < layerTotal; ++layer)
      {
        if (IsTrackPad1Allowed(controllerType))
        {
          Touchpad1DirectionalGroup trackPad1Group = layer == 0 ? bindingCollection.Touchpad1DirectionalGroup : bindingCollection.ShiftXBBindingCollections[layer - 1].Touchpad1DirectionalGroup;
          // Passed to the zone compiler as the click-required flag for this group and controller
          // type.
          bool requiredTouchpadZone = trackPad1Group.GetTouchpadZoneClickRequired(controllerType);
          bool convertToVirtual = false;
          // Digital mode is read from the layer's own group. The directions checked for
          // convert-to-virtual come from the main group, evaluated with the current layer number.
          if (trackPad1Group.TouchpadDigitalMode && (TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad1DirectionalGroup.UpDirection, layer) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad1DirectionalGroup.DownDirection, layer) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad1DirectionalGroup.LeftDirection, layer) || TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad1DirectionalGroup.RightDirection, layer)))
          {
            convertToVirtual = true;
            trackPad1ConvertToVirtualLayers.Add(layer);
          }
          // Zones are compiled when the group is in digital mode, or when this layer was just
          // marked for convert-to-virtual.
          if (trackPad1Group.IsDigitalMode || convertToVirtual)
          {
            // Sony-style and engine touchpads use the DS4 zone compiler. Other types use the
            // analog-group zone compiler, except IsNVidiaShield2015, which skips zone compilation
            // without failing.
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
            {
              if (!CompileDS4TouchpadZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, trackPad1Group, ref virtualGlobalButtons, controllerType, requiredTouchpadZone, controllerIndexBitmask, ref controllerProfile, ref macroCounter, layer, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
              {
                Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: CompileDS4TouchpadZonesVirtualGlobalButtonManager failed", false);
                return false;
              }
            }
            else if (!controllerType.IsNVidiaShield2015() && !CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, trackPad1Group, ref virtualGlobalButtons, controllerType, requiredTouchpadZone, controllerIndexBitmask, ref controllerProfile, ref macroCounter, layer, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
            {
              Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager failed", false);
              return false;
            }
          }
        }
        if (IsTrackPad2Allowed(controllerType))
        {
          // Same layer-to-group mapping as trackpad 1.
          Touchpad2DirectionalGroup trackPad2Group = layer == 0 ? bindingCollection.Touchpad2DirectionalGroup : bindingCollection.ShiftXBBindingCollections[layer - 1].Touchpad2DirectionalGroup;
          // The click convert check always uses the main group's Click binding with the current
          // layer. Matching layers feed the TrackPad2Click compile at the end.
          if (TrackPadCheckConvertToVirtual(bindingCollection, bindingCollection.Touchpad2DirectionalGroup.Click, layer))
            trackPad2ClickConvertToVirtualLayers.Add(layer);
          // Only digital-mode groups compile zones. A zone compile failure aborts the method.
          if (trackPad2Group.IsDigitalMode && !CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, trackPad2Group, ref virtualGlobalButtons, controllerType, trackPad2Group.GetTouchpadZoneClickRequired(controllerType), controllerIndexBitmask, ref controllerProfile, ref macroCounter, layer, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
          {
            Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: CompileGamepadTrackPadAnalogGroupZonesVirtualGlobalButtonManager failed", false);
            return false;
          }
        }
      }
      // Runs even when trackPad1ConvertToVirtualLayers is empty, and regardless of whether
      // trackpad 1 is allowed. It covers the four TrackPad1 direction buttons for the layers
      // recorded in the second loop.
      if (!CompileConvertToVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>()
      {
        VirtualGlobalAnalogButtonEnum.TrackPad1Up,
        VirtualGlobalAnalogButtonEnum.TrackPad1Down,
        VirtualGlobalAnalogButtonEnum.TrackPad1Left,
        VirtualGlobalAnalogButtonEnum.TrackPad1Right
      }, trackPad1ConvertToVirtualLayers, ref virtualGlobalButtons, controllerIndexBitmask, ref controllerProfile, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
      {
        Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: CompileConvertToVirtualGlobalButtonManager failed", false);
        return false;
      }
      // Only controller types with trackpad 2 compile the click convert-to-virtual stage, using
      // the layers collected from the Click checks above.
      if (IsTrackPad2Allowed(controllerType) && !CompileConvertToVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>()
      {
        VirtualGlobalAnalogButtonEnum.TrackPad2Click
      }, trackPad2ClickConvertToVirtualLayers, ref virtualGlobalButtons, controllerIndexBitmask, ref controllerProfile, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
      {
        Tracer.TraceWrite("CompileGamepadTrackPadVirtualGlobalButtonManager: CompileConvertToVirtualGlobalButtonManager failed", false);
        return false;
      }
      // Reached only after the looping macro, every zone compile and both convert-to-virtual
      // stages have succeeded.
      return true;
    }
}
