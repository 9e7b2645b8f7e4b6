using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    /// <summary>
    /// The controllers that act as one device of the profile: one gamepad (or a Joy-Con pair), or
    /// the keyboards or mice of one group.
    /// </summary>
    public class ControllerProfileInfoCollection
    {
        public ControllerFamily ControllerFamily { get; set; }

        public ControllerProfileInfo[] ControllerProfileInfos { get; set; } = new ControllerProfileInfo[0];

        /// <summary>
        /// The id of the device: the decimal ids of its controllers, ascending, joined by ';'.
        /// Empty slots (id 0) are left out, so a single controller gives its own id.
        /// </summary>
        public string CalculateID()
        {
            return string.Join(";", (ControllerProfileInfos ?? new ControllerProfileInfo[0])
                .Where(x => x != null && x.Id != 0)
                .Select(x => x.Id)
                .Distinct()
                .OrderBy(x => x)
                .Select(x => x.ToString()));
        }

        /// <summary>
        /// The LED kinds of the given collection's controllers, each once.
        /// </summary>
        public List<LEDSupportedDevice> GetLEDSupportedDevicesEnum(ControllerProfileInfoCollection collection)
        {
            return (collection?.ControllerProfileInfos ?? new ControllerProfileInfo[0])
                .Where(x => x != null)
                .Select(x => x.ControllerType.ConvertEnumToLEDSupportedType())
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .Distinct()
                .ToList();
        }
    }
}
