namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Leads a sequence that repeats.
    /// </summary>
    public class MacroRepeatAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Repeat;

        public override string Description => "↻";
    }
}
