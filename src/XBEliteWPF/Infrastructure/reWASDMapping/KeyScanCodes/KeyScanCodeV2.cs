using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Input;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes {
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public partial class KeyScanCodeV2 : BaseRewasdMapping {
#if KEYSCANCODE_NAMED_TABLE
        /// <summary>
        /// Each entry's index is its position in this array. GetIndex, GetKeyScanCodeByIndex and
        /// all the index-based checks work from that position, so new entries must only be
        /// appended. Inserting or reordering shifts every later index. NoMap must stay at position
        /// 0, because IsValidIndex, IsValid and IsPeripheralValid treat index 0 as "not mapped".
        /// Several checks below test a range between two entries, so the gamepad, stick, touchpad
        /// and swipe groups must stay contiguous and in their current order.
        /// </summary>
        public static readonly KeyScanCodeV2[] SCAN_CODE_TABLE = new KeyScanCodeV2[] { NoMap, KeyA, KeyB, KeyC, KeyD, KeyE, KeyF, KeyG, KeyH, KeyI, KeyJ, KeyK, KeyL, KeyM, KeyN, KeyO, KeyP, KeyQ, KeyR, KeyS,
                KeyT, KeyU, KeyV, KeyW, KeyX, KeyY, KeyZ, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9, Key0, KeyReturn, KeyEscape, KeyBackSpace, KeyTab, KeySpace, KeyMinus, KeyEquals, KeyOpenBrace,
                KeyCloseBrace, KeyBackSlash, KeyNonUSBackSlash, KeySemi, KeyInvertedVideoComma, KeyTilda, KeyComma, KeyPeriod, KeySlash, KeyCapsLock, KeyF1, KeyF2, KeyF3, KeyF4, KeyF5, KeyF6, KeyF7, KeyF8, KeyF9, 
                KeyF10, KeyF11, KeyF12, KeyPrintScreen, KeyScroll, KeyPause, KeyInsert, KeyHome, KeyPageUp, KeyDelete, KeyEnd, KeyPageDown, KeyRight, KeyLeft, KeyDown, KeyUp, KeyNumLock, KeyKPDevide, KeyKPMultiply, 
                KeyKPMinus, KeyKPPlus, KeyKPEnter, KeyKP1, KeyKP2, KeyKP3, KeyKP4, KeyKP5, KeyKP6, KeyKP7, KeyKP8, KeyKP9, KeyKP0, KeyKPDot, KeyNonUSSlash, KeyApp, KeyKPEquals, KeyF13, KeyF14, KeyF15, KeyF16, KeyF17, KeyF18, 
                KeyF19, KeyF20, KeyF21, KeyF22, KeyF23, KeyF24, KeyMute, KeyVolumeUp, KeyVolumeDown, KeyKPComma, KeyLCtrl, KeyLShift, KeyAlt, KeyLWin, KeyRCtrl, KeyRShift, KeyRAlt, KeyRWin, KeyMedPlay, KeyMedStop, KeyMedPrev, 
                KeyMedNext, KeyMedEject, KeyMedMute, KeyMedVolUp, KeyMedVolDwn, KeyMedBrightUp, KeyMedBrightDwn, KeyMedWWW, KeyMedMail, KeyMedCalc, KeyMedComputer, KeyMedSearch, KeyMedHome, KeyMedBack, KeyMedForward, 
                KeyMedReload, KeyPower, KeySleep, KeyWake, GamepadButton1, GamepadButton2, GamepadButton3, GamepadButton4, GamepadButton5, GamepadButton6, GamepadButton7, GamepadButton8, GamepadButton9, GamepadButton10, 
                GamepadButton11, GamepadButton12, GamepadTouchClick, GamepadButtonDpadUp, GamepadButtonDpadDown, GamepadButtonDpadLeft, GamepadButtonDpadRight, GamepadButtonTriggerLeft, GamepadButtonTriggerRight, 
                GamepadButtonLeftStickUp, GamepadButtonLeftStickDown, GamepadButtonLeftStickLeft, GamepadButtonLeftStickRight, GamepadButtonRightStickUp, GamepadButtonRightStickDown, GamepadButtonRightStickLeft, 
                GamepadButtonRightStickRight, MouseButtonLeft, MouseButtonRight, MouseButtonMiddle, MouseButtonX1, MouseButtonX2, MouseXLeft, MouseXRight, MouseYUp, MouseYDown, MouseWheelLeft, MouseWheelRight, 
                MouseWheelUp, MouseWheelDown, GamepadTouchpadUp, GamepadTouchpadDown, GamepadTouchpadLeft, GamepadTouchpadRight, GamepadTouchpadTapLeft, GamepadTouchpadTapRight, GamepadTouchpadTapCenter, 
                GamepadTouchpadMultiTap, GamepadTouchpadZoomIn, GamepadTouchpadZoomOut, GamepadTouchpadSwipeOneFingerUp, GamepadTouchpadSwipeOneFingerDown, GamepadTouchpadSwipeOneFingerLeft, 
                GamepadTouchpadSwipeOneFingerRight, GamepadTouchpadSwipeTwoFingersUp, GamepadTouchpadSwipeTwoFingersDown, GamepadTouchpadSwipeTwoFingersLeft, GamepadTouchpadSwipeTwoFingersRight, 
                VirtualGyroPitchPlus, VirtualGyroPitchMinus, VirtualGyroRollPlus, VirtualGyroRollMinus, VirtualGyroYawPlus, VirtualGyroYawMinus, KeyMuteF12, KeyVolUp, KeyVolDown, LockComps};
#endif
        
        [JsonProperty("KeyScanCodeCategory")]
        [JsonConverter(typeof(StringEnumConverter))]
        public KeyScanCodeCategory KeyScanCodeCategory { get; set; }
        [JsonProperty("VirtualGamepadButton")]
        [JsonConverter(typeof(StringEnumConverter))]
        public GamepadButton? VirtualGamepadButton {
            // Only entries in the Gamepad category get a value. The gyro tilt entries are in the
            // VirtualGamepad category, so this returns null for them even though
            // FindGamepadButtonByKeyScanCode maps them. The property has no setter, so a
            // deserialized value cannot be stored here.
            get {
                if (!IsGamepad) {
                    return null;
                }

                return FindGamepadButtonByKeyScanCode(this);
            }
        }
        /// <summary>
        /// Covers the standard, system and consumer keyboard categories, the same three that
        /// IsCategoryAllKeyboardTypes tests.
        /// </summary>
        public override bool IsKeyboard => KeyScanCodeCategory == KeyScanCodeCategory.KeyboardConsumer ||
                                              KeyScanCodeCategory == KeyScanCodeCategory.KeyboardStandart ||
                                              KeyScanCodeCategory == KeyScanCodeCategory.KeyboardSystem;

        public override bool IsGamepad => KeyScanCodeCategory == KeyScanCodeCategory.Gamepad;
        
        /// <summary>
        /// Needs both the VirtualGamepad category and the GamepadGyroTilt key category; either one
        /// alone is not enough.
        /// </summary>
        public override bool IsVirtualGyroTilt => KeyScanCodeCategory == KeyScanCodeCategory.VirtualGamepad &&
                                                    PCKeyCategory == PCKeyCategory.GamepadGyroTilt;
        
        public override bool IsGamepadOrGyroTilt => IsGamepad || IsVirtualGyroTilt;
        
        public override bool IsGamepadStick => PCKeyCategory == PCKeyCategory.GamepadStick;
        
        public override bool IsMouse => KeyScanCodeCategory == KeyScanCodeCategory.MouseDigital ||
                                           KeyScanCodeCategory == KeyScanCodeCategory.MouseAnalog;
        public override bool IsMouseDigital => KeyScanCodeCategory == KeyScanCodeCategory.MouseDigital;
        /// <summary>
        /// These flags are read from the Description text, so renaming a description changes how
        /// the entry is classified.
        /// </summary>
        public override bool IsMouseDirection => Description.StartsWith("MOUSE_X_") || Description.StartsWith("MOUSE_Y_");
        public override bool IsMouseFlickDirection => Description.StartsWith("MOUSE_FLICK_");
        public override bool IsMouseWheel => Description.StartsWith("MOUSE_WHEEL_");
        
        public override bool IsVirtualTouchpadSwipeOrZoom => Description.StartsWith("BTN_TOUCHPAD_SWIPE_") || Description.StartsWith("BTN_TOUCHPAD_ZOOM_");
        /// <summary>
        /// Any description that passes IsVirtualTouchpadSwipeOrZoom also passes this test, since
        /// both of its prefixes begin with "BTN_TOUCHPAD_".
        /// </summary>
        public override bool IsVirtualTouchpad => Description.StartsWith("BTN_TOUCHPAD_");
        /// <summary>
        /// Either description may name a numpad key, so both are checked.
        /// </summary>
        public override bool IsMappedToNumKey => Description.StartsWith("DIK_NUMPAD") || AltDescription.StartsWith("DIK_NUMPAD");
        public override bool IsNotMapped => this == NoMap;
        public override bool IsDoNotInherit => this == NoInheritance;
        
        /// <summary>
        /// Annotations are shown for every entry except NoMap and NoInheritance.
        /// </summary>
        public override bool IsShowAnnotation => !IsNotMapped && !IsDoNotInherit;

        public KeyScanCodeV2(string desc, string altDesc, KeyScanCodeCategory keyScanCodeCategory, string friendlyName, int displayNameStrId,
                                string shortFriendlyName = null, PCKeyCategory keyCategory = PCKeyCategory.Normal) 
            : base(desc, altDesc, friendlyName, shortFriendlyName, keyCategory, null, null, 
                  displayNameStrId, RewasdUserCommandType.Common) {

            KeyScanCodeCategory = keyScanCodeCategory;

            // This is set after the base constructor so the fallback applies when no friendly name
            // is given. The fallback removes "DIK_" from the description, so "DIK_SPACE" becomes
            // "SPACE". Replace removes every occurrence, not only a leading one.
            FriendlyName = friendlyName ?? Description.Replace("DIK_", "");
            // The short name falls back to the full friendly name, including the fallback just
            // computed.
            ShortFriendlyName = shortFriendlyName ?? FriendlyName;
        }
        
        public KeyScanCodeV2(string desc, string altDesc, KeyScanCodeCategory keyScanCodeCategory, 
                                string friendlyName = null, string shortFriendlyName = null, PCKeyCategory keyCategory = PCKeyCategory.Normal) 
            : base(desc, altDesc, friendlyName, shortFriendlyName, keyCategory, 
                    null, null, -1, RewasdUserCommandType.Common) {

            KeyScanCodeCategory = keyScanCodeCategory;

            FriendlyName = friendlyName ?? Description.Replace("DIK_", "");
            ShortFriendlyName = shortFriendlyName ?? FriendlyName;
        }
       
        protected override void InitSVGUriFromAppResources() {

            SVGUri = XBUtils.GetAnnotationDrawingForBaseRewasdMapping(this, true);
        }

        protected override void InitIcoFromAppResources() {

            Ico = XBUtils.GetAnnotationIcoImageForKeyScanCode(this);
        }
        protected KeyScanCodeV2() : base() {
        }

        /// <summary>
        /// Deserialization constructor for the [Serializable] pattern; the base class restores the
        /// state.
        /// </summary>
        protected KeyScanCodeV2(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }

        #region KeyScanCodeCategories and Groups       
        
        public bool IsCategoryKeyboardStandart => KeyScanCodeCategory == KeyScanCodeCategory.KeyboardStandart;
        public bool IsCategoryKeyboardSystem => KeyScanCodeCategory == KeyScanCodeCategory.KeyboardSystem;
        public bool IsCategoryKeyboardStandartOrSystem => IsCategoryKeyboardStandart ||
                                                                IsCategoryKeyboardSystem;
        public bool IsCategoryKeyboardConsumer => KeyScanCodeCategory == KeyScanCodeCategory.KeyboardConsumer;
        public bool IsCategoryMouseDigital => KeyScanCodeCategory == KeyScanCodeCategory.MouseDigital;
        public bool IsCategoryMouseAnalog => KeyScanCodeCategory == KeyScanCodeCategory.MouseAnalog;
        public bool IsCategoryAllKeyboardTypes => IsCategoryKeyboardStandart || IsCategoryKeyboardSystem ||
                                                     IsCategoryKeyboardConsumer;
        public bool IsCategoryAllKeyboardTypesOrMouseDigital => IsCategoryKeyboardStandart || IsCategoryKeyboardSystem ||
                                                                    IsCategoryKeyboardConsumer || IsCategoryMouseDigital;
       
        public static KeyScanCodeV2 GetKeyScanCodeByIndex(uint index) {
            // An index past the end of the table gives NoMap rather than throwing, so the
            // index-based checks below can take any uint. The uint and int operands are both
            // widened to long for this comparison, so it cannot overflow.
            return (index <= SCAN_CODE_TABLE.Length - 1) ? SCAN_CODE_TABLE[index] : NoMap;
        }

        public static bool IsValidIndex(uint index) {
            // Index 0 is NoMap, so it is rejected even though it is a readable table position.
            return index != 0 && index <= SCAN_CODE_TABLE.Length - 1;
        }

        public static bool IsValid(KeyScanCodeV2 ksc) {
            int index = GetIndex(ksc);
            return index > 0 && index <= SCAN_CODE_TABLE.Length - 1;
        }        
        
        public static bool IsPeripheralValid(KeyScanCodeV2 ksc) {
            int index = GetIndex(ksc);
            // Besides being a valid table index, the index must fit in one byte, so it can be at
            // most 255. An entry appended past position 255 fails this check even though IsValid
            // accepts it.
            return index > 0 && index <= SCAN_CODE_TABLE.Length - 1 && index <= byte.MaxValue;
        }

        public static int GetIndex(KeyScanCodeV2 ksc) {
            // A null entry gives 0, the same index as NoMap, so callers treat it as unmapped.
            if (ksc == null) {
                return 0;
            }

            int index;
            try {
                index = Array.IndexOf(SCAN_CODE_TABLE, ksc);
            } catch (Exception) {
                return 0;
            }

            if (index > SCAN_CODE_TABLE.Length - 1) {
                return 0;
            }

            return index;
        }

        #region KeyScanCode Categories checks by KeyScanCode Index

        public static bool IsMappedKeyByteVirtualGyroOrTilt(uint index) {
            // Checks the same six gyro entries as IsMappedKeyByteVirtualGyro.
            return IsMappedKeyByteVirtualGyro(index);
        }        
        
        public static bool IsMappedKeyByteVirtualGyro(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);
            return ksc == VirtualGyroPitchPlus || ksc == VirtualGyroPitchMinus ||
                   ksc == VirtualGyroRollPlus || ksc == VirtualGyroRollMinus ||
                   ksc == VirtualGyroYawPlus || ksc == VirtualGyroYawMinus;
        }
        public static bool IsMappedKeyByteVirtualGyroPlus(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);
            return ksc == VirtualGyroPitchPlus || ksc == VirtualGyroRollPlus ||
                   ksc == VirtualGyroYawPlus;
        }        
        
        public static bool IsMappedKeyByteVirtualGyroMinus(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);
            return ksc == VirtualGyroPitchMinus || ksc == VirtualGyroRollMinus ||
                   ksc == VirtualGyroYawMinus;
        }
        
        /// <summary>
        /// Returns true if index corresponds to Mouse KeyScanCode
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseAnalog(uint index) {

            // The X check includes the horizontal wheel entries and the Y check the vertical ones,
            // so every wheel entry counts as analog mouse here.
            return IsMappedKeyByteMouseAnalogX(index) || IsMappedKeyByteMouseAnalogY(index);
        }

        /// <summary>
        /// Returns true if index corresponds to Mouse Flick Direction KeyScanCode
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseFlickStick(uint index) {

            // An out-of-range index resolves to NoMap, so the result then depends on NoMap's
            // description.
            return GetKeyScanCodeByIndex(index).IsMouseFlickDirection;
        }

        /// <summary>
        /// Returns true if index corresponds to Mouse_X KeyScanCode.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseAnalogX(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);

            return ksc == MouseXLeft || ksc == MouseXRight || ksc == MouseWheelLeft || ksc == MouseWheelRight;
        }

        /// <summary>
        /// Returns true if index corresponds to Mouse_Y KeyScanCode.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseAnalogY(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);

            return ksc == MouseYUp || ksc == MouseYDown || ksc == MouseWheelUp || ksc == MouseWheelDown;
        }
        /// <summary>
        /// Returns true if index corresponds to Mouse Wheel KeyScanCode.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseWheel(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);

            return ksc == MouseWheelLeft || ksc == MouseWheelRight || ksc == MouseWheelUp || ksc == MouseWheelDown;
        }

        /// <summary>
        /// Returns true if index corresopnds to Mouse Button KeyScanCode.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool IsMappedKeyByteMouseDigital(uint index) {
            return GetKeyScanCodeByIndex(index).IsCategoryMouseDigital;
        }
        
        public static bool IsMappedKeyByteKeyboard(uint index) {
            // Index 0 (NoMap) and out-of-range indexes are rejected before the category is
            // checked.
            if (!IsValidIndex(index)) return false;            
            
            if (!GetKeyScanCodeByIndex(index).IsKeyboard) return false;
            
            return true;
        }

        public static bool IsMappedVirtualGamepad(uint index) {
            // This tests table positions from GamepadButton1 through
            // GamepadTouchpadSwipeTwoFingersRight, so it covers every entry placed between those
            // two whatever its category. Each call runs GetIndex, which searches the table from
            // the start.
            return index >= GetIndex(GamepadButton1) && index <= GetIndex(GamepadTouchpadSwipeTwoFingersRight) || 
                   index == GetIndex(GamepadTouchClick);
        }
        
        public static bool IsMappedVirtualGamepadDirection(uint index) {
            return IsMappedVirtualGamepadStickDirection(index) || IsMappedVirtualGamepadTriggerDirection(index);
        }       
        
        public static bool IsMappedVirtualGamepadStickDirection(uint index) {
            // Covers the eight stick directions, left stick then right stick, which must stay
            // adjacent in the table for this range to hold.
            return index >= GetIndex(GamepadButtonLeftStickUp) && index <= GetIndex(GamepadButtonRightStickRight);
        }       
        
        public static bool IsMappedVirtualGamepadTriggerDirection(uint index) {
            return index == GetIndex(GamepadButtonTriggerLeft) || index == GetIndex(GamepadButtonTriggerRight);
        }

        public static bool IsMappedVirtualGamepadTouchpad(uint index) {
            // The range starts at GamepadTouchpadTapLeft, so the four touchpad directions placed
            // just before it are not included. IsMappedVirtualTouchpadDirection covers those.
            return index >= GetIndex(GamepadTouchpadTapLeft) && index <= GetIndex(GamepadTouchpadSwipeTwoFingersRight);
        }
        
        public static bool IsMappedVirtualGamepadTouchpadSwipe(uint index) {
            // Zoom in and zoom out sit at the start of this range, so they count as swipes here.
            return index >= GetIndex(GamepadTouchpadZoomIn) && index <= GetIndex(GamepadTouchpadSwipeTwoFingersRight);
        }
        
        public static bool IsMappedVirtualGamepadLeftStickDirection(uint index) {
            KeyScanCodeV2 ksc = GetKeyScanCodeByIndex(index);

            return ksc == GamepadButtonLeftStickUp || ksc == GamepadButtonLeftStickDown ||
                    ksc == GamepadButtonLeftStickLeft || ksc == GamepadButtonLeftStickRight;
        }

        public static bool IsMappedVirtualTouchpadDirection(uint index) {
            KeyScanCodeV2 ksc = GetKeyScanCodeByIndex(index);

            return ksc == GamepadTouchpadUp || ksc == GamepadTouchpadDown || ksc == GamepadTouchpadLeft || ksc == GamepadTouchpadRight;
        }

        public static bool IsMappedVirtualGamepadRightStickDirection(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);

            return ksc == GamepadButtonRightStickUp || ksc == GamepadButtonRightStickDown ||
                    ksc == GamepadButtonRightStickLeft || ksc == GamepadButtonRightStickRight;            
        }

        public static bool IsMappedVirtualGamepadGyroTilt(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);

            return ksc == VirtualGyroPitchPlus || ksc == VirtualGyroPitchMinus ||
                    ksc == VirtualGyroRollPlus || ksc == VirtualGyroRollMinus ||
                    ksc == VirtualGyroYawPlus || ksc == VirtualGyroYawMinus;            
        }

        /// <summary>
        /// Checks the same six entries as IsMappedVirtualGamepadGyroTilt.
        /// </summary>
        public static bool IsMappedVirtualGamepadGyro(uint index) {
            var ksc = GetKeyScanCodeByIndex(index);
            
            return ksc == VirtualGyroPitchPlus || ksc == VirtualGyroPitchMinus ||
                    ksc == VirtualGyroRollPlus || ksc == VirtualGyroRollMinus ||
                    ksc == VirtualGyroYawPlus || ksc == VirtualGyroYawMinus;
        }
        
        public static bool IsMappedKeyByteMouseDigitalOrKeyboard(uint index) {
            return IsMappedKeyByteMouseDigital(index) || IsMappedKeyByteKeyboard(index);
        }
        #endregion

        #endregion

        #region Find Functions

        public static KeyScanCodeV2 FindKeyScanCodeByKey(Key key) {
            // The scan code from DSUtils is used as a table index with no range check. It must lie
            // inside SCAN_CODE_TABLE, or the lookup throws IndexOutOfRangeException.
            return SCAN_CODE_TABLE[DSUtils.GetScanCodeFromKey(key)];
        }

        /// <summary>
        /// Return KeusScanCode from Gamepad Button (App GamepadButton)
        /// </summary>
        /// <param name="gamepadButton"></param>
        /// <returns></returns>
        public static KeyScanCodeV2 FindKeyScanCodeByGamepadButton(reWASDCommon.Infrastructure.Enums.GamepadButton gamepadButton) {
            // Matches the enum name against AltDescription. The first entry with that text wins,
            // and NoMap is returned when none matches.
            var ksc = SCAN_CODE_TABLE.FirstOrDefault(ksc => ksc.AltDescription == gamepadButton.ToString());
            
            return ksc ?? NoMap;
        }

        /// <summary>
        /// Return Gamepad Button (App GamepadButton) from KeyScanCode
        /// </summary>
        /// <param name="keyScanCode"></param>
        /// <returns></returns>
        public static reWASDCommon.Infrastructure.Enums.GamepadButton FindGamepadButtonByKeyScanCode(KeyScanCodeV2 keyScanCode) {
            if (keyScanCode == GamepadButton1)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_1;
            if (keyScanCode == GamepadButton2)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_2;
            if (keyScanCode == GamepadButton3)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_3;
            if (keyScanCode == GamepadButton4)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_4;
            if (keyScanCode == GamepadButton5)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_5;
            if (keyScanCode == GamepadButton6)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_6;
            if (keyScanCode == GamepadButton7)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_7;
            if (keyScanCode == GamepadButton8)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_8;
            if (keyScanCode == GamepadButton9)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_9;
            if (keyScanCode == GamepadButton10)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_10;
            if (keyScanCode == GamepadButton11)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_11;
            if (keyScanCode == GamepadButton12)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BUTTON_12;
            if (keyScanCode == GamepadTouchClick)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TRACKPAD_1_CLICK;
            if (keyScanCode == GamepadButtonDpadUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_DPAD_UP;
            if (keyScanCode == GamepadButtonDpadDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_DPAD_DOWN;
            if (keyScanCode == GamepadButtonDpadLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_DPAD_LEFT;
            if (keyScanCode == GamepadButtonDpadRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_DPAD_RIGHT;
            if (keyScanCode == GamepadButtonTriggerLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_TRIGGER;
            if (keyScanCode == GamepadButtonTriggerRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_TRIGGER;
            if (keyScanCode == GamepadButtonLeftStickUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_UP;
            if (keyScanCode == GamepadButtonLeftStickDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_DOWN;
            if (keyScanCode == GamepadButtonLeftStickLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LEFT;
            if (keyScanCode == GamepadButtonLeftStickRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT;
            if (keyScanCode == GamepadButtonRightStickUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_UP;
            if (keyScanCode == GamepadButtonRightStickDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
            if (keyScanCode == GamepadButtonRightStickLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;
            if (keyScanCode == GamepadButtonRightStickRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
            if (keyScanCode == GamepadTouchpadTapLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_TAP_LEFT;
            if (keyScanCode == GamepadTouchpadTapRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_TAP_RIGHT;
            if (keyScanCode == GamepadTouchpadTapCenter)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_TAP_CENTER;
            if (keyScanCode == GamepadTouchpadMultiTap)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_MULTI_TAP;
            if (keyScanCode == GamepadTouchpadZoomIn)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_ZOOM_IN;
            if (keyScanCode == GamepadTouchpadZoomOut)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_ZOOM_OUT;
            if (keyScanCode == GamepadTouchpadSwipeOneFingerUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP;
            if (keyScanCode == GamepadTouchpadSwipeOneFingerDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN;
            if (keyScanCode == GamepadTouchpadSwipeOneFingerLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT;
            if (keyScanCode == GamepadTouchpadSwipeOneFingerRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT;
            if (keyScanCode == GamepadTouchpadSwipeTwoFingersUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP;
            if (keyScanCode == GamepadTouchpadSwipeTwoFingersDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN;
            if (keyScanCode == GamepadTouchpadSwipeTwoFingersLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT;
            if (keyScanCode == GamepadTouchpadSwipeTwoFingersRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT;
            if (keyScanCode == GamepadTouchpadLeft)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_VIRTUAL_TOUCHPAD_LEFT;
            if (keyScanCode == GamepadTouchpadRight)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_VIRTUAL_TOUCHPAD_RIGHT;
            if (keyScanCode == GamepadTouchpadUp)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_VIRTUAL_TOUCHPAD_UP;
            if (keyScanCode == GamepadTouchpadDown)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_VIRTUAL_TOUCHPAD_DOWN;
            // On each axis, plus maps to one direction and minus to the opposite. Pitch maps to up
            // and down, roll to right and left, and yaw to lean right and lean left.
            if (keyScanCode == VirtualGyroPitchPlus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_UP;
            if (keyScanCode == VirtualGyroPitchMinus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_DOWN;
            if (keyScanCode == VirtualGyroRollPlus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_RIGHT;
            if (keyScanCode == VirtualGyroRollMinus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_LEFT;
            if (keyScanCode == VirtualGyroYawPlus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT;
            if (keyScanCode == VirtualGyroYawMinus)
                return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_GYRO_TILT_LEAN_LEFT;

            // Can come if unsupported Virtual Gamepad is chosen
            return reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_EMPTY;
        }

        public static KeyScanCodeV2 FindKeyScanCodeByMouseButton(MouseButton mouseButton) {
            // Buttons other than the five listed give NoMap rather than an error.
            switch (mouseButton) {
                case MouseButton.Left:
                    return MouseButtonLeft;
                case MouseButton.Right:
                    return MouseButtonRight;
                case MouseButton.Middle:
                    return MouseButtonMiddle;
                case MouseButton.XButton1:
                    return MouseButtonX1;
                case MouseButton.XButton2:
                    return MouseButtonX2;                
                default:
                    return NoMap;
            }
        }
        
        public static KeyScanCodeV2 FindKeyScanCodeByServiceMouseButton(BelsaZo.JALRALIA_MOUSE_BUTTON serviceMouseButton) {
            // Service buttons 1 to 5 map to Left, Right, Middle, X1 and X2 in that order, the same
            // order FindMouseButtonByServiceMouseButton uses.
            switch (serviceMouseButton) {
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton1:
                    return MouseButtonLeft;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton2:
                    return MouseButtonRight;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton3:
                    return MouseButtonMiddle;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton4:
                    return MouseButtonX1;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton5:
                    return MouseButtonX2;
                default:
                    return NoMap;
            }
        }

        /// <summary>
        /// Returns Mouse Button of Keyboard for given Keyscan code.
        /// </summary>
        /// <param name="keyScanCode"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static MouseButton FindMouseButtonByKeyScanCode(KeyScanCodeV2 keyScanCode) {
            
            if (keyScanCode == MouseButtonLeft) {
                return MouseButton.Left;
            }
            if (keyScanCode == MouseButtonMiddle) {
                return MouseButton.Middle;
            }
            if (keyScanCode == MouseButtonRight) {
                return MouseButton.Right;
            }
            if (keyScanCode == MouseButtonX1) {
                return MouseButton.XButton1;
            }
            if (keyScanCode == MouseButtonX2) {
                return MouseButton.XButton2;
            }
            // The other lookups return NoMap, but here any entry that is not one of the five mouse
            // buttons throws, NoMap included.
            throw new Exception("FindMouseButtonByKeyScanCode get invalid KeyScanCode");

        }
        
        public static MouseButton FindMouseButtonByServiceMouseButton(BelsaZo.JALRALIA_MOUSE_BUTTON serviceMouseButton) {
            // Unlike FindKeyScanCodeByServiceMouseButton, a value outside buttons 1 to 5 throws
            // here instead of giving NoMap.
            switch (serviceMouseButton) {
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton1:
                    return MouseButton.Left;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton2:
                    return MouseButton.Right;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton3:
                    return MouseButton.Middle;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton4:
                    return MouseButton.XButton1;
                case BelsaZo.JALRALIA_MOUSE_BUTTON.JalraLiaMouseButton5:
                    return MouseButton.XButton2;
                default:
                    throw new Exception($"FindMouseButtonByServiceMouseButton get invalid ServiceMouseButton {(byte)serviceMouseButton}");
            }
        }
        
        /// <summary>
        /// Get button number for Mouse buttons, used to update the Keyboard or Mouse Filter 
        /// </summary>
        /// <param name="keyScanCode"></param>
        /// <returns></returns>
        public static int GetMouseServiceButton(KeyScanCodeV2 keyScanCode) {
            // Adds one to the index from FindMouseServiceButtonIndexByKeyScanCode, so an index of
            // 0 becomes button number 1.
            return (int)FindMouseServiceButtonIndexByKeyScanCode(keyScanCode) + 1;
        }
        #endregion
    }
}
