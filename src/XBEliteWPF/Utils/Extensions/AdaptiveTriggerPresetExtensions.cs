/*
 * Converts adaptive trigger presets to fixed English display labels and back. GetPresetByName
 * compares against GetDescription for each known preset, so both directions share one set of
 * labels. Text that matches no label, including null or a different letter case, yields None. The
 * remaining helpers are single comparisons against preset values.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class AdaptiveTriggerPresetExtensions
    {
        /// <summary>
        /// Labels are exact strings with spaces and capitals. Some differ in word order from their
        /// enum names, e.g. RigidSoft reads "Soft Rigidity", so code that parses labels must use
        /// this method rather than the enum names.
        /// </summary>
        public static string GetDescription(this AdaptiveTriggerPreset atp)
        {
            switch (atp)
            {
                case AdaptiveTriggerPreset.None:
                    return "None";
                case AdaptiveTriggerPreset.DoNotInherit:
                    return "Do not inherit";
                case AdaptiveTriggerPreset.Inherited:
                    return "Inherited";
                case AdaptiveTriggerPreset.FullPress:
                    return "Full Press";
                case AdaptiveTriggerPreset.SoftPress:
                    return "Soft Press";
                case AdaptiveTriggerPreset.MediumPress:
                    return "Medium Press";
                case AdaptiveTriggerPreset.HardPress:
                    return "Hard Press";
                case AdaptiveTriggerPreset.Pulse:
                    return "Pulse";
                case AdaptiveTriggerPreset.Choppy:
                    return "Choppy";
                case AdaptiveTriggerPreset.RigidSoft:
                    return "Soft Rigidity";
                case AdaptiveTriggerPreset.RigidMedium:
                    return "Medium Rigidity";
                case AdaptiveTriggerPreset.RigidMax:
                    return "Max Rigidity";
                case AdaptiveTriggerPreset.HalfPress:
                    return "Half Press";
                case AdaptiveTriggerPreset.Rifle:
                    return "Rifle";
                case AdaptiveTriggerPreset.Vibration:
                    return "Vibration";
                // Any value outside the listed cases, such as an undefined number cast to the
                // enum, gives an empty string instead of throwing.
                default:
                    return "";
            }
        }

        /// <summary>
        /// The result depends only on name. Matching is exact ordinal string equality, so "full
        /// press" or "Full Press " both give None. For example "Medium Rigidity" fails every check
        /// until the RigidMedium one and returns RigidMedium.
        /// </summary>
        public static AdaptiveTriggerPreset GetPresetByName(this AdaptiveTriggerPreset atp, string name)
        {
            // Every label is distinct, so the order of checks does not change the result; a new
            // preset needs both a case above and a line here.
            if (name == GetDescription(AdaptiveTriggerPreset.None)) return AdaptiveTriggerPreset.None;
            if (name == GetDescription(AdaptiveTriggerPreset.DoNotInherit)) return AdaptiveTriggerPreset.DoNotInherit;
            if (name == GetDescription(AdaptiveTriggerPreset.Inherited)) return AdaptiveTriggerPreset.Inherited;
            if (name == GetDescription(AdaptiveTriggerPreset.FullPress)) return AdaptiveTriggerPreset.FullPress;
            if (name == GetDescription(AdaptiveTriggerPreset.SoftPress)) return AdaptiveTriggerPreset.SoftPress;
            if (name == GetDescription(AdaptiveTriggerPreset.MediumPress)) return AdaptiveTriggerPreset.MediumPress;
            if (name == GetDescription(AdaptiveTriggerPreset.HardPress)) return AdaptiveTriggerPreset.HardPress;
            if (name == GetDescription(AdaptiveTriggerPreset.Pulse)) return AdaptiveTriggerPreset.Pulse;
            if (name == GetDescription(AdaptiveTriggerPreset.Choppy)) return AdaptiveTriggerPreset.Choppy;
            if (name == GetDescription(AdaptiveTriggerPreset.RigidSoft)) return AdaptiveTriggerPreset.RigidSoft;
            if (name == GetDescription(AdaptiveTriggerPreset.RigidMedium)) return AdaptiveTriggerPreset.RigidMedium;
            if (name == GetDescription(AdaptiveTriggerPreset.RigidMax)) return AdaptiveTriggerPreset.RigidMax;
            if (name == GetDescription(AdaptiveTriggerPreset.HalfPress)) return AdaptiveTriggerPreset.HalfPress;
            if (name == GetDescription(AdaptiveTriggerPreset.Rifle)) return AdaptiveTriggerPreset.Rifle;
            if (name == GetDescription(AdaptiveTriggerPreset.Vibration)) return AdaptiveTriggerPreset.Vibration;
            // Fallback for unknown text, so None is returned both for "None" and for any unmatched
            // name.
            return AdaptiveTriggerPreset.None;
        }

        public static bool IsInherited(this AdaptiveTriggerPreset atp) => atp == AdaptiveTriggerPreset.Inherited;

        public static bool IsDoNotInherit(this AdaptiveTriggerPreset atp) =>
            atp == AdaptiveTriggerPreset.DoNotInherit;

        public static bool IsCustom(this AdaptiveTriggerPreset atp) => false;
    }
}
