namespace XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu
{
    /// <summary>
    /// The radial menu of a config, starting at its root circle.
    /// </summary>
    public class OverlayMenuVM
    {
        public OverlayMenuCircle Menu { get; set; }

        public bool IsNonDefalut() => Menu?.IsNonDefault() == true;
    }
}
