namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Closes a group of keys held together.
    /// </summary>
    public class MacroParenthesesCloseAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.ParenthesesClose;

        public override string Description => ")";
    }
}
