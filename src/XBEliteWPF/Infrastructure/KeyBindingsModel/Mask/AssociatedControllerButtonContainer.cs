namespace XBEliteWPF.Infrastructure.KeyBindingsModel.Mask
{
    /// <summary>
    /// Holder that every mask collection carries; nothing in this library reads from it yet.
    /// </summary>
    public class AssociatedControllerButtonContainer
    {
    }
}
