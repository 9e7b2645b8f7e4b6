using System.Windows.Media;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB
{
    /// <summary>
    /// A rumble step, drawn with the application's rumble icon.
    /// </summary>
    public class MacroRumbleAnnotation : BaseMacroAnnotation
    {
        public override MacroAnnotationType MacroAnnotationType => MacroAnnotationType.Rumble;

        public override Drawing Icon => System.Windows.Application.Current?.TryFindResource("UriRumble") as Drawing;
    }
}
