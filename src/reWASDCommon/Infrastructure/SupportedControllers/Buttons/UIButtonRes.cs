/*
 * Pairs a button's display name with its icon names. When the extended name is null or empty, it
 * falls back to the normal icon, so ExtendedIconResourceName is null or empty only when the normal
 * one is.
 */
namespace reWASDCommon.Infrastructure.SupportedControllers.Buttons
{
    public class UIButtonRes
    {
        public string FriendlyName { get; private set; }
        public string IconResourceName { get; private set; }
        public string ExtendedIconResourceName { get; private set; }
        public UIButtonRes(string buttonName, string iconResourceName, string extendedIconResourceName = null)
        {
            FriendlyName = buttonName;
            IconResourceName = iconResourceName;
            ExtendedIconResourceName = !string.IsNullOrEmpty(extendedIconResourceName) ? extendedIconResourceName : iconResourceName;
        }
    }
}
