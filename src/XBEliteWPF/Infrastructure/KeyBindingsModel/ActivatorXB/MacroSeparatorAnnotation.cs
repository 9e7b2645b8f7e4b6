namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Separates two steps that follow each other.
    /// </summary>
    public class MacroSeparatorAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Separator;

        public override string Description => ",";
    }
}
