namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A break: the keys pressed so far stay pressed.
    /// </summary>
    public class MacroBreakAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Break;

        public override string Description => "⏹";
    }
}
