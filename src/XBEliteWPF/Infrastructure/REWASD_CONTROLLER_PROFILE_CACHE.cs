/*
 * Groups cached profile data into plain value types. CacheSlotInfo ties a Slot to a config path
 * and a ConfigPathMd5 string. REWASD_CONTROLLER_PROFILE_CACHE bundles controller ids and types,
 * slot records, an optional first slot with a config, a virtual gamepad list and an extended
 * profile. The Steam and hidden-applied caches each pair one controller id and type with a
 * profile, and all constructors only store their arguments.
 */
using BelsaZo;
using JetBrains.Annotations;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct CacheSlotInfo
    {
        public Slot Slot;
        public string ConfigPath;
        public string ConfigPathMd5;

        public CacheSlotInfo(Slot slot, string configPath, string configPathMd5)
        {
            Slot = slot;
            ConfigPath = configPath;
            ConfigPathMd5 = configPathMd5;
        }
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct REWASD_CONTROLLER_PROFILE_CACHE
    {
        public ulong[] ControllerIds;
        public ControllerTypeEnum[] ControllerTypes;
        public List<CacheSlotInfo> SlotInfoList;
        /// <summary>
        /// Nullable, so the cache can hold no slot here.
        /// </summary>
        public Slot? FirstSlotWithConfig;

        public List<uint> VirtualGamepadList;
        public REWASD_CONTROLLER_PROFILE_EX ControllerProfileEx;

        /// <summary>
        /// Arrays and lists are stored by reference, not copied, so later changes by the caller
        /// show through this struct and any copy of it.
        /// </summary>
        public REWASD_CONTROLLER_PROFILE_CACHE(ulong[] controllerIds, ControllerTypeEnum[] controllerTypes, List<CacheSlotInfo> slotInfoList, Slot? firstSlotWithConfig, List<uint> virtualGamepadList, REWASD_CONTROLLER_PROFILE_EX controllerProfileEx)
        {
            ControllerIds = controllerIds;
            ControllerTypes = controllerTypes;
            SlotInfoList = slotInfoList;
            FirstSlotWithConfig = firstSlotWithConfig;
            VirtualGamepadList = virtualGamepadList;
            ControllerProfileEx = controllerProfileEx;
        }
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct REWASD_STEAM_CONTROLLER_PROFILE_CACHE
    {
        public ulong ControllerId;
        public ControllerTypeEnum ControllerType;
        public REWASD_CONTROLLER_PROFILE ControllerProfile;

        /// <summary>
        /// Same fields as REWASD_HIDDEN_APPLIED_PROFILE_CACHE but a separate type, so one cannot be
        /// passed where the other is expected.
        /// </summary>
        public REWASD_STEAM_CONTROLLER_PROFILE_CACHE(ulong controllerId, ControllerTypeEnum controllerType, REWASD_CONTROLLER_PROFILE controllerProfile)
        {
            ControllerId = controllerId;
            ControllerType = controllerType;
            ControllerProfile = controllerProfile;
        }
    }

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct REWASD_HIDDEN_APPLIED_PROFILE_CACHE
    {
        public ulong ControllerId;
        public ControllerTypeEnum ControllerType;
        public REWASD_CONTROLLER_PROFILE ControllerProfile;

        public REWASD_HIDDEN_APPLIED_PROFILE_CACHE(ulong controllerId, ControllerTypeEnum controllerType, REWASD_CONTROLLER_PROFILE controllerProfile)
        {
            ControllerId = controllerId;
            ControllerType = controllerType;
            ControllerProfile = controllerProfile;
        }
    }
}
