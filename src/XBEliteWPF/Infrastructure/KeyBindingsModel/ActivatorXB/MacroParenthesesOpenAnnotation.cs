namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Opens a group of keys held together.
    /// </summary>
    public class MacroParenthesesOpenAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.ParenthesesOpen;

        public override string Description => "(";
    }
}
