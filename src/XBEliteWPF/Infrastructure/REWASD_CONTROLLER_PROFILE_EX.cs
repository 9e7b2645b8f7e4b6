/*
 * Holds the state of a group of four controller slots: one slot manager profile plus four slot
 * profiles, each with its enabled flag, service session and profile ids, state, external client
 * disconnect and reconnect data, and an Amiibo buffer. CreateBlankInstance builds an instance in
 * which every per-slot array has length 4 and ControllerPhysicalTypes has length 15. Every
 * profile's GuiContext carries the wrapper id in its upper 32 bits, and the low bits tell the slot
 * manager apart from each slot. Lookup methods map profile ids, Amiibo UIDs and enabled flags back
 * to slot profiles. Query helpers read device ids from the first profile with a user config, or
 * scan all profiles for external devices.
 */
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace XBEliteWPF.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

public class REWASD_CONTROLLER_PROFILE_EX
{
    /// <summary>
    /// Id of joined profiles
    /// </summary>
    public uint SlotsWrapperId;

    /// <summary>
    /// Shows physical type of slots that are connected (empty or not), width=4
    /// </summary>
    public uint[] ControllerPhysicalTypes;

    /// <summary>
    /// Session id for slot manager
    /// </summary>
    public uint SlotManagerSessionId;

    /// <summary>
    /// Profile id for slot manager
    /// </summary>
    public ushort SlotManagerProfileId;

    /// <summary>
    /// Slot manager profile
    /// </summary>
    public REWASD_CONTROLLER_PROFILE SlotManagerProfile;

    /// <summary>
    /// Shows which profile is enable right now, width=4
    /// </summary>
    public bool[] Enabled;

    /// <summary>
    /// Session ids of each profile, width = 4
    /// </summary>
    public uint[] ServiceSessionIds;

    /// <summary>
    /// Profile ids of each profile, width = 4
    /// </summary>
    public ushort[] ServiceProfileIds;

    /// <summary>
    /// Profiles, width=4
    /// </summary>
    public REWASD_CONTROLLER_PROFILE[] Profiles;

    /// <summary>
    /// Profiles states
    /// </summary>
    public REWASD_GET_PROFILE_STATE_RESPONSE[] ProfilesState;

	/// <summary>
	/// Shows is external client (receiver or native bluetooth) was disconnected
    /// </summary>
	public bool[] ExternalClientDisconnected;

    /// <summary>
    /// Counter for number of try that was during reconnection. Also, mean that there were disconnect and try to reconnect
    /// </summary>
    public int[] ExternalClientReconnectTryCounter;

    /// <summary>
    /// One Amiibo buffer per slot, matched by index with Profiles and Enabled.
    /// </summary>
    public AmiiboWrapper[] Amiibo;

    /// <summary>
    /// Holds one Amiibo image and the UID taken from it; Load, UnLoad and IsUidEqual all assume
    /// CreateBlankInstance has run first, otherwise the null arrays throw.
    /// </summary>
    public class AmiiboWrapper
    {
        public bool AmiiboLoaded;
        public byte[] AmiiboData;
        public byte[] AmiiboUid;

        /// <summary>
        /// Allocates 572 data bytes and 7 UID bytes; Load never resizes these buffers.
        /// </summary>
        public void CreateBlankInstance()
        {
            AmiiboLoaded = false;
            AmiiboData = new byte[572];
            AmiiboUid = new byte[7];
        }

        public void Load(byte[] amiiboData)
        {
            // Data longer than the buffer is ignored and leaves the loaded flag as it was; shorter
            // data is copied to the start and the rest stays zero because of the clears.
            if (amiiboData.Length <= AmiiboData.Length && AmiiboData.Length > 0 && AmiiboUid.Length > 0)
            {
                Array.Clear(AmiiboData, 0, AmiiboData.Length);
                Array.Clear(AmiiboUid, 0, AmiiboUid.Length);
                Buffer.BlockCopy(amiiboData, 0, AmiiboData, 0, amiiboData.Length);
                // The UID is built from data bytes 0 to 2 and 4 to 7, skipping byte 3, so 7 bytes
                // come from 8.
                if(AmiiboData.Length >= 8)
                {
                AmiiboUid[0] = AmiiboData[0];
                AmiiboUid[1] = AmiiboData[1];
                AmiiboUid[2] = AmiiboData[2];
                AmiiboUid[3] = AmiiboData[4];
                AmiiboUid[4] = AmiiboData[5];
                AmiiboUid[5] = AmiiboData[6];
                AmiiboUid[6] = AmiiboData[7];
                }
                // The flag is set even when the input was empty, since only its length is checked.
                AmiiboLoaded = true;
            }
        }

        /// <summary>
        /// Zeroes both buffers in place and keeps their sizes, so a later Load can reuse them.
        /// </summary>
        public void UnLoad()
        {
            if (AmiiboData.Length > 0 && AmiiboUid.Length > 0)
            {
                Array.Clear(AmiiboData, 0, AmiiboData.Length);
                Array.Clear(AmiiboUid, 0, AmiiboUid.Length);
            }
            AmiiboLoaded = false;
        }

        public bool IsLoaded()
        {
            return AmiiboLoaded;
        }

        /// <summary>
        /// Compares against the stored UID even when nothing is loaded; an unloaded slot holds an
        /// all-zero UID.
        /// </summary>
        public bool IsUidEqual(byte[] amiiboUid)
        {
            return UtilsCommon.CompareTwoByteArrays(AmiiboUid, amiiboUid);
        }
    } //end public class AmiiboWrapper

    /// <summary>
    /// A slotsWrapperId of 0 means "pick one", so a random id is generated; any other value is kept
    /// as given.
    /// </summary>
    public static REWASD_CONTROLLER_PROFILE_EX CreateBlankInstance(uint slotsWrapperId = 0)
    {
        var profile = new REWASD_CONTROLLER_PROFILE_EX()
        {
            SlotsWrapperId = slotsWrapperId == 0 ? XBUtils.RNGRandomUInt32() : slotsWrapperId, //Generate Random Slots Wrapper ID, except for event he we give something
            ControllerPhysicalTypes = GeneratorUtils.CreateInitializedArray<uint>(15),
            Enabled = GeneratorUtils.CreateInitializedArray<bool>(4),
            ServiceSessionIds = GeneratorUtils.CreateInitializedArray<uint>(4),
            ServiceProfileIds = GeneratorUtils.CreateInitializedArray<ushort>(4),
            Profiles = GeneratorUtils.CreateInitializedArray<REWASD_CONTROLLER_PROFILE>(4),
            ProfilesState = GeneratorUtils.CreateInitializedArray<REWASD_GET_PROFILE_STATE_RESPONSE>(4),
            ExternalClientDisconnected = GeneratorUtils.CreateInitializedArray<bool>(4),
            ExternalClientReconnectTryCounter = GeneratorUtils.CreateInitializedArray<int>(4),
            Amiibo = GeneratorUtils.CreateInitializedArray<AmiiboWrapper>(4)
        };

        // Set to 0 lower 32 bit value and then |= with SlotsWrapperId
        var contextMask = (ulong) ((ulong) profile.SlotsWrapperId << 32 & 0xFFFFFFFF00000000);

        // With SlotsWrapperId 0x12345678 the mask is 0x1234567800000000, so the slot manager's
        // GuiContext becomes 0x1234567800000001 and it gets broadcast flag 2.
        profile.SlotManagerProfile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
        profile.SlotManagerProfile.Enabled = true;
        profile.SlotManagerProfile.GuiContext = contextMask;
        profile.SlotManagerProfile.GuiContext |= 1;
        profile.SlotManagerProfile.BroadcastFlags |= 2;

        for (var i = 0; i < 4; i++)
        {
            profile.Profiles[i] = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            profile.Profiles[i].GuiContext = contextMask;
            // The slot index goes into bits 8 to 15, so slot 2 gets 0x1234567800000200 under the
            // same mask; slot profiles get broadcast flag 4.
            profile.Profiles[i].GuiContext |= (uint)((i << 8) & 0xFF00);
            profile.Profiles[i].BroadcastFlags |= 4;
			profile.Amiibo[i].CreateBlankInstance();
        }

        return profile;
    }

    /// <summary>
    /// Returns the profile at the first index whose service profile id matches; for example, ids
    /// {0, 7, 0, 0} and profileId 7 give Profiles[1].
    /// </summary>
    public REWASD_CONTROLLER_PROFILE? FindProfileById(ushort profileId)
    {
        var index = Array.IndexOf(ServiceProfileIds, profileId);
        if (index < 0 || Profiles.Length < index)
        {
            return null;
        }

        return Profiles[index];
    }

    /// <summary>
    /// Only enabled slots can match, and the lowest matching slot index wins.
    /// </summary>
    public REWASD_CONTROLLER_PROFILE? FindProfileByAmiiboUid(byte[] amiiboUid)
    {
        for (int i = 0; i < 4; i++)
        {
            if (Amiibo[i].IsUidEqual(amiiboUid) && Enabled[i])
                return Profiles[i];
        }
        return null;
    }

    /// <summary>
    /// Get all gamepads of slot (only fos slots with assigned user profile)
    /// </summary>
    public List<Tuple<ulong,uint>> GetGamepadIdTypes(bool onlyLEDSupportedGamepads = false)
    {
        var result = new List<Tuple<ulong, uint>>();
        
        // Reads ids and types from the first slot holding a user config; later slots are not
        // looked at.
        var slotProfile = Profiles.FirstOrDefault(p => p.IsSlotWithUserConfig());

        // Id and Type are parallel arrays, so a missing array or a length mismatch gives an empty
        // list.
        if (slotProfile.Id == null || slotProfile.Type == null || slotProfile.Id.Length != slotProfile.Type.Length)
        {
            return result;
        }

        for (int i = 0; i < slotProfile.Id.Length; i++)
        {
            var id = slotProfile.Id[i];
            var type = slotProfile.Type[i];
            var mappedType = ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(type, id);
            
            // Non-gamepads are always dropped; with onlyLEDSupportedGamepads, gamepads without LED
            // support are dropped too.
            if (mappedType.IsGamepad() && (!onlyLEDSupportedGamepads || mappedType.IsLedAllowed()))
            {
                result.Add(new Tuple<ulong, uint>(id,type));
            }
        }
        return result;
    }
    
    /// <summary>
    /// Get LED supported devices of the slot with assigned user profile
    /// </summary>
    public List<LEDSupportedDevice> GetLedSupportedDevices()
    {
        var result = new List<LEDSupportedDevice>();
        
        var slotProfile = Profiles.FirstOrDefault(p => p.IsSlotWithUserConfig());

        if (slotProfile.Id == null || slotProfile.Type == null || slotProfile.Id.Length != slotProfile.Type.Length)
        {
            return result;
        }

        for (int i = 0; i < slotProfile.Id.Length; i++)
        {
            var id = slotProfile.Id[i];
            var type = slotProfile.Type[i];
            var mappedEnum = ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(type, id).ConvertEnumToLEDSupportedType();
            
            if (mappedEnum is not null)
            {
                result.Add( mappedEnum.Value);
            }
        }
        // Several devices can map to the same LED type, and Distinct keeps one entry per type.
        return result.Distinct().ToList();
    }

    /// <summary>
    /// Returns the last enabled slot, cast from its index; with Enabled {false, true, false, true}
    /// the result is (Slot)3, and with none enabled it is Slot1.
    /// </summary>
    public Slot GetCurrentSlot()
    {
        var result = Slot.Slot1;
        for (var i = 0; i < Profiles.Length; i++)
        {
            if (Enabled[i])
                result = (Slot)i;
        }

        return result;
    }

    /// <summary>
    /// Unlike GetCurrentSlot, this returns the first enabled slot, so the two disagree when several
    /// slots are enabled.
    /// </summary>
    public REWASD_CONTROLLER_PROFILE? GetCurrentSlotProfile()
    {
        for (var i = 0; i < Profiles.Length; i++)
        {
            if (Enabled[i])
                return Profiles[i];
        }

        return null;
    }

    /// <summary>
    /// A zero id marks a slot without a service profile and is skipped; for example, ids {3, 0, 5,
    /// 0} with slot manager id 9 give {3, 5, 9}.
    /// </summary>
    public ushort[] GetAllProfileIds()
    {
        List<ushort> profileIds = new();
        for (var i = 0; i < 4; i++)
        {
            if (ServiceProfileIds[i] != 0)
                profileIds.Add(ServiceProfileIds[i]);
        }

        // The slot manager id is always added last, after the slot ids.
        if (SlotManagerProfileId != 0)
            profileIds.Add(SlotManagerProfileId);

        return profileIds.ToArray();
    }

    /// <summary>
    /// Builds a semicolon-separated list of decimal device ids; returns null when the first
    /// user-config profile has no Id array, and an empty string when every id is zero or hidden.
    /// </summary>
    public string? GetID(List<REWASD_CONTROLLER_INFO>? hiddenControlers = null)
    {
        var id = "";

        var nonEmptyprofile = Profiles.FirstOrDefault(p => p.IsSlotWithUserConfig());

        if (nonEmptyprofile.Id == null)
            return null;

        for (var i = 0; i < nonEmptyprofile.Id.Length;i++)
        {
            if (nonEmptyprofile.Id[i] != 0 && 
                (hiddenControlers == null ||
                 !hiddenControlers.Exists(x => x.Id == nonEmptyprofile.Id[i] && x.Type == nonEmptyprofile.Type[i])))
            {
                // The check is a text search on the string built so far, so an id whose decimal
                // text already appears in it is not added again.
                if (!id.Contains(nonEmptyprofile.Id[i].ToString()))
                    id += nonEmptyprofile.Id[i] + ";";
            }
        }
        
        // Drops the trailing separator, so ids {5, 0, 9} give "5;9".
        return id.TrimEnd(';');
    }
    public bool HasMouse()
    {
        return ControllerPhysicalTypes.Contains(0x80000001u);
    }

    public bool HasKeyboard()
    {
        return ControllerPhysicalTypes.Contains(0x80000000u);
    }

    /// <summary>
    /// Counts a profile only when it has a Bluetooth external device and no serial port device.
    /// </summary>
    public bool IsExternalBluetoothAdapterPresent()
    {
        return Profiles.Any(x => x.IsExternalDeviceWithBluetoothPresent() && !x.IsExternalDeviceWithSerialPortPresent());
    }

    /// <summary>
    /// Both native bluetooth or external adapter using bluetooth.
    /// </summary>
    public bool IsExternalBluetoothPresent()
    {
        return Profiles.Any(x => x.IsExternalDeviceWithBluetoothPresent());
    }

    /// <summary>
    /// Both native web gamepad or external adapter using WebUI.
    /// </summary>
    public bool IsUdpPresent()
    {
        return Profiles.Any(x => x.IsUdpPresent());
    }

    public bool IsExternalDeviceWithSerialPortPresent()
    {
        return Profiles.Any(x => x.IsExternalDeviceWithSerialPortPresent());
    }

    public bool IsExternalDeviceEqual(string externalDeviceId)
    {
        return Profiles.Any(x => x.IsExternalDeviceEqual(externalDeviceId));
    }

    /// <summary>
    /// Device types not listed here always return false.
    /// </summary>
    public bool IsExternalDevicePresent(ExternalDeviceType externalDeviceType)
    {
        switch (externalDeviceType)
        {
            case ExternalDeviceType.ReWASD_Client_Bluetooth:
                return IsExternalBluetoothAdapterPresent();
            case ExternalDeviceType.ReWASD_Client_Serial:
            case ExternalDeviceType.USB_To_Serial:
            case ExternalDeviceType.Pocket_405:
            case ExternalDeviceType.SIE_MicroPro:
                return IsExternalDeviceWithSerialPortPresent();
        }

        return false;
    }

    /// <summary>
    /// The device type is not used; the result depends only on the id.
    /// </summary>
    public bool IsExternalDeviceEqual(ExternalDeviceType externalDeviceType, string externalDeviceId)
    {
        return IsExternalDeviceEqual(externalDeviceId);
    }

    public bool IsAnyExternalDevicePresent()
    {
        return IsExternalBluetoothAdapterPresent() || IsExternalDeviceWithSerialPortPresent();
    }

    /// <summary>
    /// True when any bit of the slot manager's exclusive controllers mask is set.
    /// </summary>
    public bool IsExclusiveControllersMaskPresent()
    {
        return SlotManagerProfile.ExclusiveControllersMask != 0;
    }
}
