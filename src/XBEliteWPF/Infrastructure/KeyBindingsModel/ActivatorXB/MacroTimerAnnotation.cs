namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A pause while the keys before it stay held.
    /// </summary>
    public class MacroTimerAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Timer;

        public override string Description => "⏱";
    }
}
