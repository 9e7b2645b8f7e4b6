/*
 * Converts the controller profile structure to and from its flat byte layout and reads the bit
 * fields packed into its GuiContext, VirtualFlags and external-device fields. The byte layout is a
 * head that is marshalled directly, followed by a tail of 128-byte remap blocks that are handled
 * one by one. FillWithBytes and both GetBytes overloads must therefore agree on the split at
 * REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS. The Is* predicates each test flag bits, several
 * of them through GetExtendedFlags for the byte at bits 16–23. FillControllerInfos writes
 * controller ids and physical types into the slot arrays, adds built-in keyboard, built-in mouse
 * and duplicate-type entries after the primary devices, and sets the write mask, statistics flags,
 * hidden masks and LED remap flags as it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using JalraLia.NET.Common.Utils;

using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.MacroCompilers;
using reWASDCommon.Utils;

using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Utils.Extensions
{
    public static class REWASD_CONTROLLER_PROFILE_Extensions
    {
        /// <summary>
        /// Slot count for the remap tail. FillControllerInfos never writes an Id or Type index at
        /// or above this value, so WriteControllersMask uses at most bits 0–14.
        /// </summary>
        private const int REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS = 15;
        /// <summary>
        /// Stride of one serialized remap block. Block k of the tail always starts at byte 128 * k.
        /// </summary>
        private const int HID_REMAP_SIZE = 128;
        private const ulong UINT32_MAX = 0xFFFFFFFFul;

        /// <summary>
        /// Bits of VirtualFlags.
        /// </summary>
        private const uint FLAG_REMOTE_BLUETOOTH_PRESENT = 1u;
        private const uint FLAG_ON_OTHER_HOST_PNP = 64u;

        /// <summary>
        /// Bits in the low byte of GuiContext, tested directly against GuiContext.
        /// </summary>
        private const ulong CONTROLLER_PROFILE_TYPE_SLOT_MANAGER = 1ul;
        private const ulong CONTROLLER_PROFILE_TYPE_EXCLUSIVE = 2ul;
        private const ulong CONTROLLER_PROFILE_TYPE_USER = 4ul;
        private const ulong CONTROLLER_PROFILE_IS_NEED_ADVANCED_MAPPING_FEATURE = 8ul;
        private const ulong CONTROLLER_PROFILE_IS_NEED_MACRO_FEATURE = 16ul;
        private const ulong CONTROLLER_PROFILE_IS_NEED_RAPID_FIRE_FEATURE = 32ul;
        private const ulong CONTROLLER_PROFILE_IS_LEFT_ADAPTIVE_TRIGGER = 64ul;
        private const ulong CONTROLLER_PROFILE_IS_RIGHT_ADAPTIVE_TRIGGER = 128ul;
        /// <summary>
        /// Selects the byte at bits 16–23 of GuiContext, which GetExtendedFlags shifts down to bits
        /// 0–7.
        /// </summary>
        private const ulong CONTROLLER_PROFILE_TYPE_EXTENDED_FLAGS_BINARY = 0xFF0000ul;

        /// <summary>
        /// Bits of the extracted extended byte, not of GuiContext itself: UDP_PRESENT = 1 stands
        /// for GuiContext bit 0x10000, and RADIAL_MENU = 8 stands for 0x80000.
        /// </summary>
        private const uint CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_UDP_PRESENT = 1u;
        private const uint CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_SPECIAL_PROFILE_PRESENT = 2u;
        private const uint CONTROLLER_PROFILE_TYPE_HIDDEN_APPLIED_CONFIG = 4u;
        private const uint CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_IS_NEED_RADIAL_MENU_FEATURE = 8u;

        /// <summary>
        /// Bits OR-ed into DeviceStatFlags for keyboard-family and mouse-family entries.
        /// </summary>
        private const ulong NCONFIGFILE_DEVFLAGS_HAS_MOUSE = 1ul;
        private const ulong NCONFIGFILE_DEVFLAGS_HAS_KEY = 2ul;

        private static readonly int JALRALIA_KERNEL_REMAP_ARRAY_SIZE = 1920; // 128 bytes per remap * 15 controllers
        /// <summary>
        /// Length of the head that is marshalled as a whole. Every byte after it belongs to the
        /// remap tail.
        /// </summary>
        private static readonly int REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS = 422460 - JALRALIA_KERNEL_REMAP_ARRAY_SIZE; //(422460 - 1920) = 420540

        /// <summary>
        /// Splits bytes at the head length. It marshals the head into the structure, then rebuilds
        /// Remap from the tail in 128-byte steps. A short input leaves the missing head bytes zero
        /// and gives the later remap blocks fewer or no bytes.
        /// </summary>
        public static BelsaZo.REWASD_CONTROLLER_PROFILE FillWithBytes(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, byte[] bytes)
        {
            byte[] byteArrayPart1 = bytes.Take(REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS).ToArray();
            byte[] byteArrayPart2 = bytes.Skip(REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS).ToArray();
            // Zero-filled buffer of the full marshalled size. Any bytes past the head stay zero.
            // Array.Copy needs this size to be at least the head length.
            byte[] byteArrayTrimmed = new byte[Marshal.SizeOf<BelsaZo.REWASD_CONTROLLER_PROFILE>()];
            Array.Copy(byteArrayPart1, byteArrayTrimmed, byteArrayPart1.Length);
            BelsaZo.REWASD_CONTROLLER_PROFILE result = byteArrayTrimmed.ByteArrayToStructure<BelsaZo.REWASD_CONTROLLER_PROFILE>();

            // Swaps the marshalled Remap for a new 15-element array, so the tail bytes, not the
            // zeroed buffer, define each block.
            result.Remap = BelsaZo.GeneratorUtils.CreateInitializedArray<BelsaZo.JALRALIA_KERNEL_REMAP>(REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS);
            result.FillKernelRemapUnionWithByteArray(byteArrayPart2);

            return result;
        }

        /// <summary>
        /// Gives element k the bytes from 128k to 128k + 127 of the tail, in order. For example, a
        /// 1920-byte tail gives element 14 bytes 1792–1919. A shorter tail yields short or empty
        /// slices for the later elements.
        /// </summary>
        private static void FillKernelRemapUnionWithByteArray(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, byte[] array)
        {
            int length = HID_REMAP_SIZE;
            int startByte = 0;
            for (int k = 0; k < instance.Remap.Length; k++)
            {
                instance.Remap[k].FillWithBytes(array.Skip(startByte).Take(length).ToArray());
                startByte += length;
            }
        }

        /// <summary>
        /// Serializes the structure, keeps only the head, and appends a 1920-byte area built from
        /// each Remap block serialized for one controller type. Blocks are packed at a running
        /// offset by their real length. Unused space stays zero, and BlockCopy throws if the blocks
        /// together exceed 1920 bytes. For a full area the result is 420540 + 1920 = 422460 bytes.
        /// </summary>
        public static byte[] GetBytes(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, ControllerTypeEnum controllerType)
        {
            byte[] result = instance.ObjectToByteArray();
            result = result.Take(REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS).ToArray();

            byte[] remapArray = new byte[JALRALIA_KERNEL_REMAP_ARRAY_SIZE];
            int destinationOffset = 0;
            foreach (var remap in instance.Remap)
            {
                var bytes = remap.GetBytes(controllerType);
                Buffer.BlockCopy(bytes, 0, remapArray, destinationOffset, bytes.Length);
                destinationOffset += bytes.Length;
            }

            result = result.Concat(remapArray).ToArray();

            return result;
        }

        /// <summary>
        /// Same layout as the single-type overload, but block i is serialized with
        /// controllerTypes[i]. controllerTypes must hold at least Remap.Length entries, or indexing
        /// throws.
        /// </summary>
        public static byte[] GetBytes(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, ControllerTypeEnum[] controllerTypes)
        {
            byte[] result = instance.ObjectToByteArray();
            result = result.Take(REWASD_CONTROLLER_PROFILE_SIZE_WITHOUT_UNIONS).ToArray();

            byte[] remapArray = new byte[JALRALIA_KERNEL_REMAP_ARRAY_SIZE];
            int destinationOffset = 0;
            for (int i=0; i < instance.Remap.Length; i++)
            {
                var bytes = instance.Remap[i].GetBytes(controllerTypes[i]);
                Buffer.BlockCopy(bytes, 0, remapArray, destinationOffset, bytes.Length);
                destinationOffset += bytes.Length;
            }

            result = result.Concat(remapArray).ToArray();

            return result;
        }

        /// <summary>
        /// Upper 32 bits of GuiContext; for example, 0x0000000500000304 gives 5.
        /// </summary>
        public static uint GetSlotsWrapperId(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return (uint)((instance.GuiContext >> 32) & UINT32_MAX);
        }

        /// <summary>
        /// Slot index is the byte at bits 8–15. For example, GuiContext 0x0304 gives index 3,
        /// returned as (Slot)3 when Slot has more than 3 names. Any larger index falls back to
        /// Slot1.
        /// </summary>
        public static Slot GetSlot(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            int index = (int)((instance.GuiContext >> 8) & 0xFF);
            if(index < Enum.GetNames(typeof(Slot)).Length)
            {
                return (Slot)index;
            }

            return Slot.Slot1;
        }

        /// <summary>
        /// Example: GuiContext 0x0A0000 gives 0x0A, which sets bits 2 and 8 of the result, so
        /// IsSpecialProfilePresent and IsNeedRadialMenuFeature both return true.
        /// </summary>
        public static byte GetExtendedFlags(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return (byte)((instance.GuiContext & CONTROLLER_PROFILE_TYPE_EXTENDED_FLAGS_BINARY) >> 16 & 0xFF);
        }

        /// <summary>
        /// The order of the checks matters. Bluetooth without a serial port gives "Bluetooth"; both
        /// give the "ESP32" prefix; a serial port alone gives "GIMX". The port name is cut at
        /// trailing NULs and upper-cased, so "com3" plus NULs becomes "GIMXCOM3". With neither
        /// device the result is an empty string.
        /// </summary>
        public static string GetExternalDeviceId(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            if (instance.IsExternalBluetoothAdapterPresent())
            {
                return "Bluetooth";
            }

            if (instance.IsExternalDeviceWithBluetoothPresent() && instance.IsExternalDeviceWithSerialPortPresent())
            {
                return "ESP32" + new string(instance.GimxPortName).Trim('\0').ToUpper();
            }

            if (instance.IsExternalDeviceWithSerialPortPresent())
            {
                return "GIMX" + new string(instance.GimxPortName).Trim('\0').ToUpper();
            }

            return "";
        }
        
        /// <summary>
        /// When a serial port is also present, the profile counts as a serial device, not a plain
        /// Bluetooth adapter.
        /// </summary>
        public static bool IsExternalBluetoothAdapterPresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return instance.IsExternalDeviceWithBluetoothPresent() && !instance.IsExternalDeviceWithSerialPortPresent() ? true : false;
        }

        public static bool IsExternalDeviceWithBluetoothPresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            // Requires both a non-zero remote Bluetooth address and VirtualFlags bit 1.
            return instance.RemoteBthAddr != 0 && Convert.ToBoolean(instance.VirtualFlags & FLAG_REMOTE_BLUETOOTH_PRESENT) ? true : false;
        }

        public static bool IsExternalConsoleFlagPresent( this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.VirtualFlags & FLAG_ON_OTHER_HOST_PNP) ? true : false;
        }

        public static bool IsExternalDeviceWithSerialPortPresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            // Requires a non-zero baud rate and at least one non-NUL character in the port name.
            // An all-NUL name counts as absent.
            return instance.GimxBaudRate != 0 && instance.GimxPortName.Any(x => x != 0x00) ? true : false;
        }

        public static bool IsExternalDevicePresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return instance.IsExternalDeviceWithBluetoothPresent() || instance.IsExternalDeviceWithSerialPortPresent() ? true : false;
        }

        /// <summary>
        /// Compares the composed id, so the same port reads "ESP32COM3" in one case and "GIMXCOM3"
        /// in the other. An empty argument matches a profile with no external device.
        /// </summary>
        public static bool IsExternalDeviceEqual(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, string externalDeviceId)
        {
            return instance.GetExternalDeviceId() == externalDeviceId ? true : false;
        }

        /// <summary>
        /// Unlike GetExternalDeviceId, this adds no prefix and ignores the baud rate.
        /// </summary>
        public static string GetPortName(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return instance.GimxPortName.Any(x => x != 0x00) ? new string(instance.GimxPortName).Trim('\0').ToUpper() : "";
        }

        public static bool IsSlotManagerProfile(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_TYPE_SLOT_MANAGER) ? true : false;
        }

        public static bool IsExclusiveCaptureProfile(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_TYPE_EXCLUSIVE) ? true : false;
        }

        /// <summary>
        /// Extended byte bit 4, which is GuiContext bit 0x40000.
        /// </summary>
        public static bool IsHiddenAppliedConfig(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GetExtendedFlags() & CONTROLLER_PROFILE_TYPE_HIDDEN_APPLIED_CONFIG) ? true : false;
        }

        public static bool IsSlotWithUserConfig(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_TYPE_USER) ? true : false;
        }

        public static bool IsSlotWithLeftAdaptiveTriggerSettings(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_IS_LEFT_ADAPTIVE_TRIGGER) ? true : false;
        }

        public static bool IsSlotWithRightAdaptiveTriggerSettings(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_IS_RIGHT_ADAPTIVE_TRIGGER) ? true : false;
        }

        /// <summary>
        /// True when either trigger bit, 64 or 128, is set.
        /// </summary>
        public static bool IsSlotWithAdaptiveTriggerSettings(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return instance.IsSlotWithLeftAdaptiveTriggerSettings() || instance.IsSlotWithRightAdaptiveTriggerSettings() ? true : false;
        }

        /// <summary>
        /// Extended byte bit 1, which is GuiContext bit 0x10000.
        /// </summary>
        public static bool IsUdpPresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GetExtendedFlags() & CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_UDP_PRESENT) ? true : false;
        }

        /// <summary>
        /// Extended byte bit 2, which is GuiContext bit 0x20000.
        /// </summary>
        public static bool IsSpecialProfilePresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GetExtendedFlags() & CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_SPECIAL_PROFILE_PRESENT) ? true : false;
        }

        /// <summary>
        /// Three of these bits sit in the low byte of GuiContext; the radial-menu bit sits in the
        /// extended byte.
        /// </summary>
        public static bool IsNeedAnyFeature(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return instance.IsNeedMacroFeature() || instance.IsNeedAdvancedMappingFeature() || instance.IsNeedRapidFireFeature() || instance.IsNeedRadialMenuFeature() ? true : false;
        }

        public static bool IsNeedMacroFeature(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_IS_NEED_MACRO_FEATURE) ? true : false;
        }

        public static bool IsNeedAdvancedMappingFeature(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_IS_NEED_ADVANCED_MAPPING_FEATURE) ? true : false;
        }

        public static bool IsNeedRapidFireFeature(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GuiContext & CONTROLLER_PROFILE_IS_NEED_RAPID_FIRE_FEATURE) ? true : false;
        }

        public static bool IsNeedRadialMenuFeature(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            return Convert.ToBoolean(instance.GetExtendedFlags() & CONTROLLER_PROFILE_TYPE_EXTENDED_FLAG_IS_NEED_RADIAL_MENU_FEATURE) ? true : false;
        }

        /// <summary>
        /// Matches only when id and type agree at the same slot index. If Type is shorter than Id,
        /// the scan ends with false at the first index Type lacks.
        /// </summary>
        public static bool IsControllerPresent(this BelsaZo.REWASD_CONTROLLER_PROFILE instance, ulong id, ulong type)
        {
            for (int i = 0; i < instance.Id.Length; i++)
            {
                if (i >= instance.Type.Length)
                {
                    return false;
                }

                if (instance.Id[i] == id && instance.Type[i] == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Joins the distinct non-zero ids as uppercase hex in first-seen order. For example, Ids
        /// {0x45E, 0, 0x45E, 0x54C} give "0x45E;0x54C". A null Id array or any exception during the
        /// scan gives an empty string.
        /// </summary>
        public static string GetID(this BelsaZo.REWASD_CONTROLLER_PROFILE instance)
        {
            string result = "";
            List<ulong> alreadyIncluded = new List<ulong>();

            if (instance.Id == null)
            {
                return "";
            }

            try
            {
            
                foreach (ulong id in instance.Id)
                {
                    if (id != 0 && !alreadyIncluded.Contains(id) )
                    {
                        result += $"0x{id:X}" + ";";
                        alreadyIncluded.Add(id);
                    }
                }

                // Removes the separator left after the last id; when no ids were added the result
                // stays empty.
                return result.TrimEnd(';');
            }
            catch(Exception)
            {

            }

            return "";
        }

        /// <summary>
        /// Packs the controllers into the Id and Type slot arrays, which must each hold at least 15
        /// entries. Entries go in order: primary devices, each followed by its built-in keyboard
        /// and built-in mouse when present, then extra entries for ids that appear in
        /// duplicateGamepadCollection with another type. In slot-manager mode it logs each slot and
        /// leaves WriteControllersMask untouched; otherwise it sets the mask bit of every filled
        /// slot.
        /// </summary>
        public static BelsaZo.REWASD_CONTROLLER_PROFILE FillControllerInfos(
            this BelsaZo.REWASD_CONTROLLER_PROFILE instance, ControllerProfileInfoCollection[] controllerInfos, IUserSettingsService userSettingsService, List<Tuple<ulong, uint>> duplicateGamepadCollection, bool isSlotManager = false, List<BelsaZo.REWASD_CONTROLLER_INFO> fullControllersList = null, bool hideGamepad = false, bool exclusiveHideXboxOrEliteGamepad = false, BelsaZo.JALRALIA_KERNEL_REMAP[,] remap = null, List<Tuple<ulong, SimpleDeviceInfo>> simpleDeviceInfoList = null)
        {
            BelsaZo.REWASD_CONTROLLER_PROFILE result = instance;

            if (controllerInfos == null)
            {
                Tracer.TraceWrite("FillControllerInfos: controllerInfos is null");

                return result;
            }

            // Next free slot index, shared by the primary pass, the companion entries and the
            // duplicate pass.
            int i = 0;

            foreach (ControllerProfileInfoCollection infoCollection in controllerInfos)
            {
                // Unknown families are skipped whole and use no slots.
                if (infoCollection.ControllerFamily == ControllerFamily.Unknown)
                {
                    continue;
                }

                foreach (ControllerProfileInfo controllerProfileInfo in infoCollection.ControllerProfileInfos)
                {
                    // Skips entries without an id or type. Once i reaches 15, every remaining
                    // entry is skipped, so the extra devices are dropped without a log.
                    if (controllerProfileInfo.Id == 0 || controllerProfileInfo.ControllerType == 0 || i >= REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS)
                    {
                        continue;
                    }

                    result.Id[i] = controllerProfileInfo.Id;
                    result.Type[i] = controllerProfileInfo.ControllerType.ConvertEnumToPhysicalType();
                    // A zero physical type is logged but still stored, and the slot still counts.
                    if (result.Type[i] == 0)
                    {
                        Tracer.TraceWrite($"FillControllerInfos Error: invalid Type! " +
                            $"Id[{i}]: 0x{result.Id[i]:X} / " +
                            $"Type[{i}]: {result.Type[i]}");
                    }

                    if (isSlotManager)
                    {
                        Tracer.TraceWrite($"FillControllerInfos Id[{i}]: 0x{result.Id[i]:X} / " +
                            $"Type[{i}]: {result.Type[i]} 0x{result.Type[i]:X} " +
                            $"\"{controllerProfileInfo.ControllerType.GetDescription()}\"");
                    }

                    if (!isSlotManager)
                    {
                        result.WriteControllersMask |= (ushort)(1 << i);
                    }
                    
                    // Keyboard and mouse families only set their statistics bit; the companion and
                    // reclassification logic is for the other families.
                    if (infoCollection.ControllerFamily == ControllerFamily.Keyboard)
                    {
                        result.DeviceStatFlags |= (NCONFIGFILE_DEVFLAGS_HAS_KEY);
                    }
                    else if (infoCollection.ControllerFamily == ControllerFamily.Mouse)
                    {
                        result.DeviceStatFlags |= (NCONFIGFILE_DEVFLAGS_HAS_MOUSE);
                    }
                    else
                    {
                        ControllerTypeEnum controllerType = controllerProfileInfo.ControllerType;

                        ushort vid = controllerProfileInfo.VendorId;
                        ushort pid = controllerProfileInfo.ProductId;

                        // Reclassification happens only when the declared type is that brand or
                        // Xbox360, and the VID/PID decides it. PowerA is assigned after Logitech,
                        // so it wins if both tests match.
                        bool isLogitechFound = false;
                        if(controllerType == ControllerTypeEnum.Logitech || controllerType == ControllerTypeEnum.Xbox360)
                        {
                            isLogitechFound = UtilsCommon.IsVidPidLogitechDirectInput(vid, pid) || UtilsCommon.IsVidPidLogitechXinput(vid, pid);
                        }

                        bool isPowerAMOGAXP5APFound = false;
                        if(controllerType == ControllerTypeEnum.PowerAMOGAXP5AP || controllerType == ControllerTypeEnum.Xbox360)
                        {
                            isPowerAMOGAXP5APFound = UtilsCommon.IsVidPidPowerAMOGAXP5AP(vid, pid);
                        }

                        if(isLogitechFound)
                        {
                            controllerType = ControllerTypeEnum.Logitech;
                        }

                        if(isPowerAMOGAXP5APFound)
                        {
                            controllerType = ControllerTypeEnum.PowerAMOGAXP5AP;
                        }

                        // Uses the possibly reclassified type, so a Logitech pad reported as
                        // Xbox360 adds the Logitech statistics bit.
                        result.DeviceStatFlags |= controllerType.ConvertEnumToStatsType();
                        // The companion is the fullControllersList entry of type BuiltInKeyboard
                        // with the same ContainerId as this device. Exists guards Find, so Find
                        // always gets a match.
                        if (i + 1 < REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS && controllerType.IsGamepadWithBuiltInAnyKeypad() && fullControllersList != null && fullControllersList.Exists(x => x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard && x.ContainerId == controllerProfileInfo.ContainerId))
                        {
                            // The companion device takes the next slot. This increment and the one
                            // below happen only while a slot is left within the 15-slot limit.
                            i++;

                            BelsaZo.REWASD_CONTROLLER_INFO builtInKeyboardInfo = fullControllersList.Find(x => x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard && x.ContainerId == controllerProfileInfo.ContainerId);
                            result.Id[i] = builtInKeyboardInfo.Id;
                            result.Type[i] = builtInKeyboardInfo.Type;
                            if (!isSlotManager)
                            {
                                result.WriteControllersMask |= (ushort)(1 << i);
                            }

                            if (isSlotManager)
                            {
                                Tracer.TraceWrite($"FillControllerInfos Id[{i}]: 0x{result.Id[i]:X} / " +
                                    $"Type[{i}]: {result.Type[i]} 0x{result.Type[i]:X} " +
                                    $"\"{controllerType.GetDescription()} consumer\"");
                            }
                        }

                        // Same for a built-in mouse. With both companions, a pad in slot 3 puts
                        // its keyboard in slot 4, its mouse in slot 5, and the next primary device
                        // in slot 6.
                        if (i + 1 < REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS && controllerType.IsGamepadWithBuiltInMouse() && fullControllersList != null && fullControllersList.Exists(x => x.Type == (uint)ControllerTypeEnum.BuiltInMouse && x.ContainerId == controllerProfileInfo.ContainerId))
                        {
                            i++;

                            BelsaZo.REWASD_CONTROLLER_INFO builtInMouseInfo = fullControllersList.Find(x => x.Type == (uint)ControllerTypeEnum.BuiltInMouse && x.ContainerId == controllerProfileInfo.ContainerId);
                            result.Id[i] = builtInMouseInfo.Id;
                            result.Type[i] = builtInMouseInfo.Type;
                            if (!isSlotManager)
                            {
                                result.WriteControllersMask |= (ushort)(1 << i);
                            }
                            
                            if (isSlotManager)
                            {
                                Tracer.TraceWrite($"FillControllerInfos Id[{i}]: 0x{result.Id[i]:X} / " +
                                    $"Type[{i}]: {result.Type[i]} 0x{result.Type[i]:X} " +
                                    $"\"{controllerType.GetDescription()} mouse\"");
                            }
                        }
                    }

                    // Moves past the primary device, or past its last companion.
                    i++;
                }
            }

            if (isSlotManager)
            {
                MacroCompiler.PrintDeviceStatFlagsStatistics(result.DeviceStatFlags);
            }

            // Null or empty duplicate list: nothing more to add.
            if (!(duplicateGamepadCollection?.Count > 0))
            {
                return result;
            }

            // Fixes the scan bound to the slots filled so far, so appended duplicates are not
            // themselves scanned.
            int oldI = i;
            // Decided once, from the masks as they stand before any duplicate is added.
            bool isHiddenApplied = (result.HiddenControllersMask != 0 || result.ExclusiveControllersMask != 0) || hideGamepad;
            for (int index = 0; index < oldI; index++)
            {
                // A duplicate has the slot's id with a different type. Each one found is appended
                // to a new slot.
                List<Tuple<ulong, uint>> duplicates = duplicateGamepadCollection.FindAll(x => x.Item1 == result.Id[index] && x.Item2 != result.Type[index]);
                if (duplicates.Count <= 0)
                {
                    continue;
                }

                foreach ((ulong id, var type) in duplicates)
                {
                    // Once all 15 slots are used, the remaining duplicates are dropped.
                    if (i < REWASD_CONTROLLER_PROFILE_MAX_CONTROLLERS)
                    {
                        uint controllerType = type;

                        // Swaps the types: the original slot becomes Ds4WiredV2 and the appended
                        // slot gets Ds4Wired, so both types are listed either way.
                        if (result.Type[index] == (uint)ControllerTypeEnum.Ds4Wired && type == (uint)ControllerTypeEnum.Ds4WiredV2)
                        {
                            result.Type[index] = (uint)ControllerTypeEnum.Ds4WiredV2;
                            controllerType = (uint)ControllerTypeEnum.Ds4Wired;

                            if (isSlotManager)
                            {
                                Tracer.TraceWrite($"FillControllerInfos hidden change duplicate DS4 to " +
                                    $"Type[{index}]: {result.Type[index]} / 0x{result.Type[index]:X}");
                            }
                        }

                        // Same swap for DualSense and DualSense_Edge: the original slot becomes
                        // Edge and the appended slot becomes DualSense.
                        if (result.Type[index] == (uint)ControllerTypeEnum.DualSense && type == (uint)ControllerTypeEnum.DualSense_Edge)
                        {
                            result.Type[index] = (uint)ControllerTypeEnum.DualSense_Edge;
                            controllerType = (uint)ControllerTypeEnum.DualSense;
                            if (isSlotManager)
                            {
                                Tracer.TraceWrite($"FillControllerInfos hidden change duplicate DualSense to " +
                                    $"Type[{index}]: {result.Type[index]} / 0x{result.Type[index]:X}");
                            }
                        }

                        result.Id[i] = id;
                        result.Type[i] = controllerType;
                        if (isSlotManager)
                        {
                            Tracer.TraceWrite($"FillControllerInfos hidden add duplicate Id[{i}]: 0x{result.Id[i]:X} / " +
                                $"Type[{i}]: {result.Type[i]} / 0x{result.Type[i]:X}");
                        }

                        if (!isSlotManager)
                        {
                            result.WriteControllersMask |= (ushort)(1 << i);
                        }

                        // Enum recovered from the stored physical type and id, after any swap
                        // above.
                        ControllerTypeEnum controllerTypeEnum = ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(result.Type[i], result.Id[i]);

                        // Only gamepad types are added to the hidden mask, and only when hiding
                        // was already in effect. The slot index is passed as a byte.
                        if (isHiddenApplied && controllerTypeEnum.IsGamepad())
                        {
                            MacroCompiler.FillHiddenControllersMask(ref instance, result.Id[i], (byte)i, controllerTypeEnum, exclusiveHideXboxOrEliteGamepad, simpleDeviceInfoList, instance.AuthControllerId);
                        }

                        // LED flags are applied only when a remap table is given and the device is
                        // a DS4 or DualSense.
                        if (remap != null && controllerTypeEnum.IsSonyDS4OrDualSense())
                        {
                            bool isExclusiveAccess = false;
                            LEDSupportedDevice? ledSupportedDevice = controllerTypeEnum.ConvertEnumToLEDSupportedType();

                            // Without a user settings service or an LED device mapping, exclusive
                            // access stays false.
                            if (ledSupportedDevice != null && userSettingsService != null)
                            {
                                isExclusiveAccess = userSettingsService.PerDeviceGlobalLedSettings[ledSupportedDevice.Value].IsExclusiveAccess;
                            }

                            if (isExclusiveAccess)
                            {
                                // Sets the LED flag in every column of row i. The first dimension
                                // of remap must therefore reach slot i.
                                for (int j = 0, oi = (int)remap.GetLength(1); j < oi; j++)
                                {
                                    MacroCompiler.SetRemapFlagLeds(ref remap[i, j].Gamepad.Flags);
                                }
                            }
                        }

                        i++;
                    }
                }                
            }

            return result;
        }
    }
}
