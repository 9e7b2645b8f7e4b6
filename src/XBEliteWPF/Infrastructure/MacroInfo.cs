/*
 * Describes macro limits: three per-type records named KM, Xbox360 and Mixed with their maximum
 * lengths, plus activator length limits and jump-to-shift values. IsMacroPresent derives from the
 * per-type records whether any macro length is set.
 */
using JetBrains.Annotations;
using System.Collections.ObjectModel;
using System.Linq;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class MacroInfo
    {
        private Collection<MacroTypeInfo> _macroTypes;

        public MacroInfo()
        {
            // The three type records are always created in this order. MacroTypes returns this
            // same collection, so callers edit entries in place rather than replacing it.
            _macroTypes = new Collection<MacroTypeInfo> { new MacroTypeInfo("KM"), new MacroTypeInfo("Xbox360"), new MacroTypeInfo("Mixed") };
        }

        public Collection<MacroTypeInfo> MacroTypes => _macroTypes;
        public int LongMacroAmount { get; set; }
        public int LongActivatorMaxLength { get; set; }
        public int DoubleActivatorMaxLength { get; set; }
        public int TripleActivatorMaxLength { get; set; }
        public int StartActivatorMaxLength { get; set; }
        public int ReleaseActivatorMaxLength { get; set; }
        public int JumpToShiftToggle { get; set; }
        public int JumpToShiftHold { get; set; }
        public int JumpToShiftCustom { get; set; }

        public bool IsMacroPresent { 
            // MaxOnetimeLength must exceed 1 while the other lengths need only reach 1, so a type
            // whose only nonzero value is MaxOnetimeLength 1 counts as no macro.
            get => MacroTypes.Any(x => x.MaxHoldUntilReleaseLength >= 1 || x.MaxRepeatLength >= 1 || x.MaxToggleLength >= 1 || x.MaxTurboLength >= 1 || x.MaxOnetimeLength > 1); 
        }

        public class MacroTypeInfo
        {
            public MacroTypeInfo(string typeName)
            {
                Name = typeName;
            }
            public string Name { get; set; }
            public int MaxHoldUntilReleaseLength { get; set; }
            public int MaxOnetimeLength { get; set; }
            public int MaxToggleLength { get; set; }
            public int MaxTurboLength { get; set; }
            public int MaxRepeatLength { get; set; }
        }
    }
}
