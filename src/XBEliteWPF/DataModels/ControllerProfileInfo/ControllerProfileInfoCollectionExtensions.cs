using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    public static class ControllerProfileInfoCollectionExtensions
    {
        private const int MaxControllers = 15;

        /// <summary>
        /// Lays the controllers out in the slots of the driver profile, the way FillControllerInfos
        /// does: unknown families and entries without id or type are skipped, and a gamepad whose
        /// built-in keypad or mouse is in fullControllersList is followed by it. A controller that
        /// is not in fullControllersList is offline; its slot stays empty (id 0, type Unknown)
        /// unless includeOffline is set. Without a list every controller counts as online.
        /// </summary>
        private static List<(ulong Id, ControllerTypeEnum Type)> GetSlots(ControllerProfileInfoCollection[] controllerInfos, bool includeOffline,
            List<REWASD_CONTROLLER_INFO> fullControllersList)
        {
            var slots = new List<(ulong Id, ControllerTypeEnum Type)>();
            foreach (ControllerProfileInfoCollection infoCollection in controllerInfos.Where(x => x != null && x.ControllerFamily != ControllerFamily.Unknown))
            {
                foreach (ControllerProfileInfo info in infoCollection.ControllerProfileInfos.Where(x => x != null && x.Id != 0 && x.ControllerType != 0))
                {
                    bool isOnline = fullControllersList == null || fullControllersList.Exists(x => x.Id == info.Id);
                    slots.Add(isOnline || includeOffline ? (info.Id, info.ControllerType) : (0UL, ControllerTypeEnum.Unknown));

                    if (infoCollection.ControllerFamily.IsKeyboardOrMouse() || fullControllersList == null)
                        continue;

                    if (info.ControllerType.IsGamepadWithBuiltInAnyKeypad())
                        AddBuiltIn(slots, fullControllersList, info, ControllerTypeEnum.BuiltInKeyboard);
                    if (info.ControllerType.IsGamepadWithBuiltInMouse())
                        AddBuiltIn(slots, fullControllersList, info, ControllerTypeEnum.BuiltInMouse);
                }
            }

            return slots;
        }

        private static void AddBuiltIn(List<(ulong Id, ControllerTypeEnum Type)> slots, List<REWASD_CONTROLLER_INFO> fullControllersList,
            ControllerProfileInfo gamepad, ControllerTypeEnum builtInType)
        {
            if (fullControllersList.Exists(x => x.Type == (uint)builtInType && x.ContainerId == gamepad.ContainerId))
            {
                REWASD_CONTROLLER_INFO builtIn = fullControllersList.Find(x => x.Type == (uint)builtInType && x.ContainerId == gamepad.ContainerId);
                slots.Add((builtIn.Id, ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(builtIn.Type, builtIn.Id)));
            }
        }

        /// <summary>
        /// The ids of the 15 driver slots; unused slots hold 0.
        /// </summary>
        public static ulong[] GetControllerIds(this ControllerProfileInfoCollection[] controllerInfos, bool includeOffline,
            List<REWASD_CONTROLLER_INFO> fullControllersList = null)
        {
            var ids = new ulong[MaxControllers];
            List<(ulong Id, ControllerTypeEnum Type)> slots = GetSlots(controllerInfos, includeOffline, fullControllersList);
            for (int i = 0; i < Math.Min(slots.Count, MaxControllers); i++)
            {
                ids[i] = slots[i].Id;
            }

            return ids;
        }

        /// <summary>
        /// The types of the 15 driver slots, index-aligned with GetControllerIds.
        /// </summary>
        public static ControllerTypeEnum[] GetControllerTypes(this ControllerProfileInfoCollection[] controllerInfos, bool includeOffline,
            List<REWASD_CONTROLLER_INFO> fullControllersList = null)
        {
            var types = new ControllerTypeEnum[MaxControllers];
            List<(ulong Id, ControllerTypeEnum Type)> slots = GetSlots(controllerInfos, includeOffline, fullControllersList);
            for (int i = 0; i < Math.Min(slots.Count, MaxControllers); i++)
            {
                types[i] = slots[i].Type;
            }

            return types;
        }
    }
}
