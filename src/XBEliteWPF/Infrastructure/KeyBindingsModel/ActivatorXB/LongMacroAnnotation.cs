namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Stands for a whole macro too long or too complex to draw.
    /// </summary>
    public class LongMacroAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Long;

        public override string Description => "…";
    }
}
