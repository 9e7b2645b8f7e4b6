namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// Joins keys that are held together.
    /// </summary>
    public class MacroPlusAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Plus;

        public override string Description => "+";
    }
}
