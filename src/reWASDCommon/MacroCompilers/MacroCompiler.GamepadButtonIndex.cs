/*
 * Turns a GamepadButton and a controller type into a numeric button index, and builds the byte
 * sequences a macro compiler emits for variable and bit operations, deflection curves and
 * smoothing buffers. All members are static and share no state. Each byte builder makes small
 * fixed-layout arrays, collects them in a list and flattens them with SelectMany, so the order the
 * pieces are added is the order of the output. Several layouts carry a two-byte count stored low
 * byte first; where that count is computed, it equals the total length of a run of pieces that
 * come after it. The private SetVarLocalToGlobal tail is reused by the false, true, zero-check and
 * invert builders, and GetFirstNonZeroBit builds on GetNonZeroBitsFromBitmask.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns the index a button occupies for the given controller type, or -1 when the button
        /// has no index on that type. Each case sets mask only when its controller-type test
        /// passes. Where a case holds several independent if-blocks and more than one matches, the
        /// last assignment wins. The same index can stand for different buttons on different types;
        /// for instance, 11 is BUTTON_12 on Switch types but BTN_TRACKPAD_1_CLICK on Steam types. A
        /// result is therefore only meaningful together with controllerType.
        /// </summary>
        public static int GetGamepadButtonIndex(GamepadButton button,
            ControllerTypeEnum controllerType, bool isTiltMode = false,
            bool onlyHardware = false, bool anyEngineControllerType = false)
        {
            // Records whether a case accepted the button; the final return reads this flag, and
            // mask is only ever assigned alongside setting it to true.
            bool isCheked = false;
            int mask = -1;
            // Buttons 1 to 9 and the four D-pad directions map unconditionally; every other listed
            // button depends on the controller type, and any GamepadButton value with no case here
            // leaves the result at -1.
            switch (button)
            {
                case GamepadButton.BUTTON_1:
                    mask = 0;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_2:
                    mask = 1;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_3:
                    mask = 2;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_4:
                    mask = 3;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_5:
                    mask = 4;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_6:
                    mask = 5;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_7:
                    mask = 6;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_8:
                    mask = 7;
                    isCheked = true;
                    break;
                case GamepadButton.BUTTON_9:
                    mask = 8;
                    isCheked = true;
                    break;
                // On IsSteam types, index 9 is taken by BTN_TRACKPAD_2_CLICK instead, so BUTTON_10
                // gets no index there.
                case GamepadButton.BUTTON_10:
                    if (!controllerType.IsSteam())
                    {
                        mask = 9;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_11:
                    if (controllerType != ControllerTypeEnum.SonyDualshock3Adapter)
                    {
                        mask = 10;
                        isCheked = true;
                    }
                    break;
                // Both blocks give 11, so a type matching either test, or both, gets the same
                // result; anyEngineControllerType alone is enough to accept the button regardless
                // of controllerType.
                case GamepadButton.BUTTON_12:
                    if (controllerType.IsNintendoSwitch() == true)
                    {
                        mask = 11;
                        isCheked = true;
                    }

                    if (controllerType.IsGoogle() == true || controllerType.IsAnyAzeron() == true ||
                        controllerType.IsFlydigi() == true || controllerType.IsGeneric14B() == true ||
                        controllerType.IsSwitchOnlineN64() == true || controllerType.IsSega() == true ||
                        controllerType.IsGameSirG7() == true || controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        mask = 11;
                        isCheked = true;
                    }

                    break;
                // Block order matters here: a type passing both tests ends with 12 from the second
                // block, not 20 from the first.
                case GamepadButton.BUTTON_13:
                    if (controllerType.IsGoogle() == true || controllerType.IsAnySonyDualSense() == true ||
                        controllerType.IsXboxOneX() || controllerType.IsRazerWolverine2() ||
                        controllerType.IsNVidiaShield() == true || controllerType.IsFlydigi() == true ||
                        controllerType.IsGameSirG7() == true || controllerType.IsSteamDeck() == true
                    )
                    {
                        mask = 20;
                        isCheked = true;
                    }

                    if (controllerType.IsAnyAzeron() == true || controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        mask = 12;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_14:
                    if (controllerType.IsAnyAzeron() == true || controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        mask = 13;
                        isCheked = true;
                    }

                    if (controllerType.IsFlydigi() == true || controllerType.IsSwitchOnlineN64() == true ||
                        controllerType.IsGameSirG7() == true ||
                        controllerType.IsSonyDualSenseEdge() == true || controllerType.IsSteamDeck() == true
                    )
                    {
                        mask = 21;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_15:
                    if (controllerType.IsAnyAzeron() == true || controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        mask = 14;
                        isCheked = true;
                    }

                    if (controllerType.IsFlydigi() == true || controllerType.IsSwitchOnlineN64() == true ||
                        controllerType.IsSonyDualSenseEdge() == true || controllerType.IsSteamDeck() == true
                    )
                    {
                        mask = 22;
                        isCheked = true;
                    }

                    break;
                // Flydigi and DualSense Edge use 24 and 23 here and the reverse for BUTTON_17; if
                // a type passed both tests, the DualSense Edge value, set last, would stand.
                case GamepadButton.BUTTON_16:
                    if (controllerType.IsAnyAzeron() == true || controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        mask = 15;
                        isCheked = true;
                    }

                    if (controllerType.IsFlydigi() == true)
                    {
                        mask = 24;
                        isCheked = true;
                    }

                    if (controllerType.IsSonyDualSenseEdge() == true)
                    {
                        mask = 23;
                        isCheked = true;
                    }

                    break;
                // Engine-controller types get 16 to 19 for BUTTON_17 to BUTTON_20, while Azeron
                // types get 20 to 23. The engine values are set first and are overwritten whenever
                // IsAnyAzeron also holds.
                case GamepadButton.BUTTON_17:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 16;
                        isCheked = true;
                    }

                    if (controllerType.IsAnyAzeron())
                    {
                        mask = 20;
                        isCheked = true;
                    }

                    if (controllerType.IsFlydigi() == true)
                    {
                        mask = 23;
                        isCheked = true;
                    }

                    if (controllerType.IsSonyDualSenseEdge() == true)
                    {
                        mask = 24;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_18:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 17;
                        isCheked = true;
                    }

                    if (controllerType.IsAnyAzeron())
                    {
                        mask = 21;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_19:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 18;
                        isCheked = true;
                    }

                    if (controllerType.IsAnyAzeron())
                    {
                        mask = 22;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_20:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 19;
                        isCheked = true;
                    }

                    if (controllerType.IsAnyAzeron())
                    {
                        mask = 23;
                        isCheked = true;
                    }

                    break;
                // From BUTTON_21 on, the second test narrows from IsAnyAzeron to IsAzeron or
                // IsAzeronCyborg. For Cyborg, BUTTON_23 to BUTTON_27 map to 17, 26, 27, 24 and 25,
                // in that order.
                case GamepadButton.BUTTON_21:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 20;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeron())
                    {
                        mask = 24;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_22:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 21;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeron())
                    {
                        mask = 25;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_23:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 22;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeronCyborg())
                    {
                        mask = 17;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_24:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 23;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeronCyborg())
                    {
                        mask = 26;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_25:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 24;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeronCyborg())
                    {
                        mask = 27;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_26:
                    if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                    {
                        mask = 25;
                        isCheked = true;
                    }

                    if (controllerType.IsAzeronCyborg())
                    {
                        mask = 24;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BUTTON_27:
                    if (controllerType.IsAzeronCyborg())
                    {
                        mask = 25;
                        isCheked = true;
                    }
                    break;
                // D-pad directions always take 28 to 31, the top of the 0 to 31 range this method
                // assigns.
                case GamepadButton.BTN_DPAD_UP:
                    mask = 28;
                    isCheked = true;
                    break;
                case GamepadButton.BTN_DPAD_DOWN:
                    mask = 29;
                    isCheked = true;
                    break;
                case GamepadButton.BTN_DPAD_LEFT:
                    mask = 30;
                    isCheked = true;
                    break;
                case GamepadButton.BTN_DPAD_RIGHT:
                    mask = 31;
                    isCheked = true;
                    break;
                // Triggers take 26 and 27 except on IsAnyAzeron types, where they get no index at
                // all.
                case GamepadButton.BTN_LEFT_TRIGGER:
                    if (controllerType.IsAnyAzeron() == false)
                    {
                        mask = 26;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    if (controllerType.IsAnyAzeron() == false)
                    {
                        mask = 27;
                        isCheked = true;
                    }

                    break;
                // The outer test picks the types that have this paddle, and the inner chain picks
                // the index. Flydigi and the remaining types both get 12, while engine-controller
                // types, or anyEngineControllerType, get 28, the same value D-pad up returns.
                // Example: an Xbox Elite type passes the outer test, is neither Flydigi nor
                // engine, and gets 12.
                case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                    if (controllerType.IsAnyXboxElite() || controllerType.IsFlydigi() ||
                        controllerType.IsNintendoSwitchJoyCon() ||
                        controllerType.IsGeneric12BDualTrigger() || controllerType.IsGameSirG7() ||
                        controllerType.IsSteamDeck() ||
                        controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        if (controllerType.IsFlydigi())
                            mask = 12;
                        else if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                            mask = 28;
                        else
                            mask = 12;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                    if (controllerType.IsAnyXboxElite() || controllerType.IsFlydigi() ||
                        controllerType.IsNintendoSwitchJoyCon() ||
                        controllerType.IsGeneric12BDualTrigger() || controllerType.IsGameSirG7() ||
                        controllerType.IsSteamDeck() ||
                        controllerType.IsEngineControllerControlPad() ||
                        anyEngineControllerType == true)
                    {
                        if (controllerType.IsFlydigi())
                            mask = 13;
                        else if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                            mask = 29;
                        else
                            mask = 13;
                        isCheked = true;
                    }

                    break;
                // NVidia Shield 2015 is tested first in the inner chain, so it gets 12 here (13
                // for the right paddle) even if another outer condition also holds. Flydigi and
                // the other types get 14 or 15, and engine types get 30 or 31.
                case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                    if (controllerType.IsAnyXboxElite() || controllerType.IsFlydigi() ||
                        controllerType.IsNintendoSwitchJoyCon() ||
                        controllerType.IsAnySteam() || controllerType.IsNVidiaShield2015() ||
                        controllerType.IsEngineControllerControlPad() || anyEngineControllerType)
                    {
                        if (controllerType.IsNVidiaShield2015())
                            mask = 12;
                        else if (controllerType.IsFlydigi())
                            mask = 14;
                        else if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                            mask = 30;
                        else
                            mask = 14;
                        isCheked = true;
                    }

                    break;
                case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                    if (controllerType.IsAnyXboxElite() || controllerType.IsFlydigi() ||
                        controllerType.IsNintendoSwitchJoyCon() ||
                        controllerType.IsAnySteam() || controllerType.IsNVidiaShield2015() ||
                        controllerType.IsEngineControllerControlPad() || anyEngineControllerType)
                    {
                        if (controllerType.IsNVidiaShield2015())
                            mask = 13;
                        else if (controllerType.IsFlydigi())
                            mask = 15;
                        else if (controllerType.IsEngineControllerControlPad() || anyEngineControllerType == true)
                            mask = 31;
                        else
                            mask = 15;
                        isCheked = true;
                    }

                    break;
                // Both blocks assign 11, so Steam types and touchpad types agree; this is also the
                // index BUTTON_12 uses on the types listed in that case.
                case GamepadButton.BTN_TRACKPAD_1_CLICK:
                    if (controllerType.IsAnySteam())
                    {
                        mask = 11;
                        isCheked = true;
                    }

                    if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsHoriMiniDualshock4() ||
                        controllerType.IsNVidiaShield2015() || controllerType.IsEngineControllerWithTouchpad() ||
                        anyEngineControllerType)
                    {
                        mask = 11;
                        isCheked = true;
                    }

                    break;
                // Steam takes 9, the index BUTTON_10 gives up on Steam types, and Steam Deck takes
                // 25; a type passing both tests would keep 25.
                case GamepadButton.BTN_TRACKPAD_2_CLICK:
                    if (controllerType.IsSteam())
                    {
                        mask = 9;
                        isCheked = true;
                    }

                    if (controllerType.IsSteamDeck())
                    {
                        mask = 25;
                        isCheked = true;
                    }

                    break;
                // Full-pull triggers use 12 and 13 on Steam and GameCube types, and 23 and 24 on
                // Steam Deck.
                case GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL:
                    if (controllerType.IsSteam() || controllerType.IsGameCube())
                    {
                        mask = 12;
                        isCheked = true;
                    }

                    if (controllerType.IsSteamDeck())
                    {
                        mask = 23;
                        isCheked = true;
                    }
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL:
                    if (controllerType.IsSteam() || controllerType.IsGameCube())
                    {
                        mask = 13;
                        isCheked = true;
                    }

                    if (controllerType.IsSteamDeck())
                    {
                        mask = 24;
                        isCheked = true;
                    }
                    break;
                // The four directions share one body. UtilsCommon.ConvertTrackPadDirectionToPaddle
                // yields a paddle value, and that paddle's index from the non-engine paddle cases
                // (12 to 15) is reused, even for engine-controller types, whose own paddles get 28
                // to 31.
                case GamepadButton.BTN_TRACKPAD_1_UP:
                case GamepadButton.BTN_TRACKPAD_1_DOWN:
                case GamepadButton.BTN_TRACKPAD_1_RIGHT:
                case GamepadButton.BTN_TRACKPAD_1_LEFT:
                    if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad() ||
                        anyEngineControllerType)
                    {
                        // If the conversion returns anything other than the four paddles, no inner
                        // case matches and the result stays -1.
                        switch (UtilsCommon.ConvertTrackPadDirectionToPaddle(button))
                        {
                            case GamepadButton.BTN_LEFT_LOWER_PADDLE:
                                mask = 14;
                                isCheked = true;
                                break;
                            case GamepadButton.BTN_LEFT_UPPER_PADDLE:
                                mask = 12;
                                isCheked = true;
                                break;
                            case GamepadButton.BTN_RIGHT_LOWER_PADDLE:
                                mask = 15;
                                isCheked = true;
                                break;
                            case GamepadButton.BTN_RIGHT_UPPER_PADDLE:
                                mask = 13;
                                isCheked = true;
                                break;
                        }
                    }

                    break;
            }

            // With onlyHardware set, any index of 32 or above is turned into -1, so results stay
            // below 32.
            if (onlyHardware == true && mask >= 32)
            {
                isCheked = false;
                mask = -1;
            }

            // mask is already -1 whenever isCheked is false, so this test and a check on mask
            // alone give the same answer.
            return isCheked ? mask : -1;
        }

        /// <summary>
        /// Builds 13 bytes: a 6-byte lead piece, the 4-byte piece 0x96, varLocal, 0x00, 0x00, then
        /// the 3-byte SetVarLocalToGlobal tail. The lead's last two bytes hold the combined length
        /// of the two following pieces, low byte first: 4 + 3 = 7 gives 0x07, 0x00. Because the
        /// count is computed from the pieces' Length, a change in either piece's size is reflected
        /// automatically.
        /// </summary>
        public static byte[] SetVarGlobalFalseWithZeroCheck(byte varGlobal, byte varLocal)
        {
            byte[] resultZeroCheck = new byte[] { 0x96, varLocal, 0x00, 0x00 };
            byte[] setVarLocalToGlobal = SetVarLocalToGlobal(varGlobal, varLocal);
            byte[] jumpForward = new byte[] { 0xAE, varLocal, 0x00, 0x00,
                (byte) ((resultZeroCheck.Length + setVarLocalToGlobal.Length) % 256),
                (byte)((resultZeroCheck.Length + setVarLocalToGlobal.Length) / 256) };

            // The count in jumpForward describes the bytes placed after it, so the pieces must be
            // flattened in exactly this order.
            List<byte[]> unitedList = new List<byte[]>
            {
                jumpForward,
                resultZeroCheck,
                setVarLocalToGlobal
            };
            return unitedList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits the four bytes 0x96, varLocal, 0x00, 0x00 followed by the shared 3-byte tail, 7
        /// bytes in all; SetVarGlobalTrue has the same layout with 0x01 as its third byte.
        /// </summary>
        public static byte[] SetVarGlobalFalse(byte varGlobal, byte varLocal)
        {
            byte[] varResultLocalFalse = new byte[] { 0x96, varLocal, 0x00, 0x00 };
            byte[] setVarLocalToGlobal = SetVarLocalToGlobal(varGlobal, varLocal);

            List<byte[]> unitedList = new List<byte[]>
            {
                varResultLocalFalse,
                setVarLocalToGlobal
            };
            return unitedList.SelectMany(x => x).ToArray();
        }

        public static byte[] SetVarGlobalTrue(byte varGlobal, byte varLocal)
        {
            byte[] varResultLocalTrue = new byte[] { 0x96, varLocal, 0x01, 0x00 };
            byte[] setVarLocalToGlobal = SetVarLocalToGlobal(varGlobal, varLocal);

            List<byte[]> unitedList = new List<byte[]>
            {
                varResultLocalTrue,
                setVarLocalToGlobal
            };
            return unitedList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Produces 16 bytes: a 5-byte lead carrying varGlobal and bitNumber, the 4-byte piece with
        /// 0x00 for varLocal, a 3-byte piece, and the 4-byte piece with 0x01. Unlike
        /// SetVarGlobalFalseWithZeroCheck, the counts here are literals. The lead's 0x07 equals the
        /// 4 + 3 bytes of setZeroFalse and skipSetTrue, and the 0x04 in skipSetTrue equals the
        /// length of setOneTrue; these literals are not recomputed if a piece is resized.
        /// </summary>
        public static byte[] SetVarGlobalBitToLocal(byte varGlobal, byte varLocal,
            byte bitNumber)
        {
            List<byte[]> unitedList = new List<byte[]>();

            byte[] actionIfBitNonZero = { 0xD0, varGlobal, bitNumber, 0x07, 0x00 };

            byte[] setZeroFalse = { 0x96, varLocal, 0x00, 0x00 };

            byte[] skipSetTrue = { 0x06, 0x04, 0 };

            byte[] setOneTrue = { 0x96, varLocal, 0x01, 0x00 };

            unitedList.Add(actionIfBitNonZero);
            unitedList.Add(setZeroFalse);
            unitedList.Add(skipSetTrue);
            unitedList.Add(setOneTrue);

            return unitedList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Returns four bytes, with varRefreshTime defaulting to 8; InvertVarGlobal builds this
        /// same layout inline as its first piece.
        /// </summary>
        public static byte[] SetVarGlobalToLocal(byte varGlobal, byte varLocal,
            byte varRefreshTime = 8)
        {
            return new byte[] { 0xC8, varGlobal, varLocal, varRefreshTime };
        }

        /// <summary>
        /// Shared 3-byte tail used by SetVarGlobalFalse, SetVarGlobalTrue and
        /// SetVarGlobalFalseWithZeroCheck, and appended twice by InvertVarGlobal.
        /// </summary>
        private static byte[] SetVarLocalToGlobal(byte varGlobal, byte varLocal)
        {
            return new byte[] { 0xC9, varGlobal, varLocal };
        }

        /// <summary>
        /// Bit numbers 0 to 63 are accepted; 64 or more yields null instead of bytes, so a caller
        /// that concatenates results has to test for null first. ResetVarGlobalBit and
        /// InvertVarGlobalBit apply the same limit.
        /// </summary>
        public static byte[] SetVarGlobalBit(byte varGlobal, byte bitNumber)
        {
            if (bitNumber >= 64)
                return null;

            return new byte[] { 0xCE, varGlobal, bitNumber };
        }

        public static byte[] ResetVarGlobalBit(byte varGlobal, byte bitNumber)
        {
            if (bitNumber >= 64)
                return null;

            return new byte[] { 0xCF, varGlobal, bitNumber };
        }

        /// <summary>
        /// Emits 14 bytes: a 5-byte lead, then a 6-byte piece whose first three bytes match
        /// SetVarGlobalBit, then 3 bytes matching ResetVarGlobalBit. The lead's 0x06 equals the
        /// length of setIfZero, and the 0x03 inside setIfZero equals the length of resetIfNonZero;
        /// both are literals.
        /// </summary>
        public static byte[] InvertVarGlobalBit(byte varGlobal, byte bitNumber)
        {
            if (bitNumber >= 64)
                return null;

            List<byte[]> unitedList = new List<byte[]>();

            byte[] checkExisting = new byte[] { 0xD0, varGlobal, bitNumber, 0x06, 0x00 };
            byte[] setIfZero = new byte[] { 0xCE, varGlobal, bitNumber, 0x06, 0x03, 0x00 };
            byte[] resetIfNonZero = new byte[] { 0xCF, varGlobal, bitNumber };

            unitedList.Add(checkExisting);
            unitedList.Add(setIfZero);
            unitedList.Add(resetIfNonZero);

            return unitedList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits 41 bytes, or 40 when skipret is true. In order, these are setToLocal (4),
        /// cmpLocalEqual (6), resetLocalFalse (6), the tail (3), a zero byte (1), setZeroCompl
        /// (17), the tail again (3), and a final zero byte (1) unless skipret is set.
        /// </summary>
        public static byte[] InvertVarGlobal(byte varGlobal, byte varLocal, byte varRefreshTime = 8, bool skipret = false)
        {
            List<byte[]> unitedList = new List<byte[]>();

            byte[] setToLocal = new byte[]
                { 0xC8, varGlobal, varLocal, varRefreshTime };

            byte[] cmpLocalEqual = new byte[] { 0xAC, varLocal, 2, 0x00, 0, 0 };

            byte[] resetLocalFalse = new byte[] { 0x97, varLocal, 0, 0, 0, 0 };

            byte[] setVarLocalToGlobal = SetVarLocalToGlobal(varGlobal, varLocal);

            // The count spans resetLocalFalse, the tail and the single zero byte after it: 6 + 3 +
            // 1 = 10, stored low byte first as 0x0A, 0x00 in the last two slots of cmpLocalEqual.
            // It follows those pieces' sizes, but anything inserted between them would not be
            // counted.
            int cmpJmpLen = resetLocalFalse.Length + setVarLocalToGlobal.Length + 1;
            cmpLocalEqual[cmpLocalEqual.Length - 2] = (byte)(cmpJmpLen % 256);
            cmpLocalEqual[cmpLocalEqual.Length - 1] = (byte)(cmpJmpLen / 256);

            unitedList.Add(setToLocal);
            unitedList.Add(cmpLocalEqual);
            unitedList.Add(resetLocalFalse);
            unitedList.Add(setVarLocalToGlobal);
            unitedList.Add(new byte[1]);//ret

            // A literal 17-byte block. A 6-byte head whose count bytes are 7, 0 is followed by a
            // 4-byte piece with 0, a 3-byte piece containing 4, and a 4-byte piece with 1. Here 7
            // equals 4 + 3, and 4 is the last piece's length.
            byte[] setZeroCompl = new byte[]
                { 0xAE, varLocal, 0, 0, 7, 0, 0x96, varLocal, 0, 0, 6, 4, 0, 0x96, varLocal, 1, 0 };

            unitedList.Add(setZeroCompl);
            unitedList.Add(setVarLocalToGlobal);

            // When skipret is true, the output ends with the second copy of the tail instead of a
            // zero byte.
            if (!skipret)
            {
                unitedList.Add(new byte[1]);//ret
            }

            return unitedList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Splits the 16-bit mask into its low and high bytes, so BitArray enumerates bit 0 first
        /// through bit 15. The loop stops when index reaches 15, so only bits 0 to 14 can be
        /// reported and bit 15 never is. Example: 0x8005 gives [0, 2], and 0x8000 gives an empty
        /// list.
        /// </summary>
        public static List<byte> GetNonZeroBitsFromBitmask(ushort bitmask)
        {
            var list = new List<byte>();

            var bytes = new byte[] { (byte)(bitmask % 256), (byte)(bitmask / 256) };
            BitArray flags = new BitArray(bytes);
            byte index = 0;
            foreach (bool flag in flags)
            {
                if (index >= 15)
                    break;

                if (flag)
                {
                    list.Add(index);
                }
                index++;
            }

            return list;
        }

        /// <summary>
        /// Example: 0x0006 gives 1, while 0 and 0x8000 both give 16, since neither has a set bit
        /// below 15.
        /// </summary>
        public static byte GetFirstNonZeroBit(ushort bitmask)
        {
            var list = GetNonZeroBitsFromBitmask(bitmask);
            return list.Count > 0 ? list[0] : (byte)16;//wrong var number
        }

        /// <summary>
        /// For each curve point, in order, writes two 4-byte pieces. The first is 0x96, slot 0x32 +
        /// 2·index, then TravelDistance low byte then high byte; the second is 0x96, slot 0x33 +
        /// 2·index, then NewValue. At most 10 points are used, so slots run from 0x32/0x33 (index
        /// 0) to 0x44/0x45 (index 9), and the output is at most 80 bytes. An empty curve gives an
        /// empty array, and the list passed by ref is neither reassigned nor modified here.
        /// </summary>
        public static byte[] InitDeflection(ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionCurve)
        {
            var deflectionCurveList = new List<byte[]>();

            int index = 0;
            foreach (var deflection in deflectionCurve)
            {
                byte[] varResultLocalFalse = {
                    0x96,
                    (byte) (0x32 + index * 2),
                    (byte)(deflection.TravelDistance % 256),
                    (byte)(deflection.TravelDistance / 256),
                    0x96,
                    (byte) (0x33 + index * 2),
                    (byte) (deflection.NewValue % 256),
                    (byte)(deflection.NewValue / 256)
                };

                deflectionCurveList.Add(varResultLocalFalse);
                index++;

                // The check follows the increment, so the loop exits right after the tenth point
                // has been added.
                if(index >=10)
                    break;
            }

            return deflectionCurveList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Returns null when bufferIndex is 4 or above, or when smoothingPoints is outside 1 to 32.
        /// Otherwise it emits a 4-byte header with bufferIndex, smoothingPoints and algorithm, then
        /// one 4-byte entry per point, each carrying the same value and 0x20. The length is 4 +
        /// 4·smoothingPoints; for example, 3 points give 16 bytes.
        /// </summary>
        private static byte[] InitSmoothingBufferWithValue(byte bufferIndex, byte smoothingPoints, byte value, byte algorithm = 0)
        {
            List<byte[]> buff = new List<byte[]>();

            if (bufferIndex >= 4 || smoothingPoints == 0 || smoothingPoints > 32)
                return null;

            buff.Add(new byte[] { 0xE8, bufferIndex, smoothingPoints, algorithm });

            for (int i = 0; i < smoothingPoints; i++)
            {
                buff.Add(new byte[] { 0xE9, bufferIndex, value, 0x20 });
            }

            return buff.SelectMany(x => x).ToArray();
        }
    }
}
