namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A pause while no key is held.
    /// </summary>
    public class MacroPauseAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Pause;

        public override string Description => "⏸";
    }
}
