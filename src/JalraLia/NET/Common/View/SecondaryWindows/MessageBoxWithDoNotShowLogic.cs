using System.Windows;
using MessageBox = System.Windows.MessageBox;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.View.SecondaryWindows
{
    /// <summary>
    /// A reminder that the user can switch off: while the registry flag
    /// CONFIRMATION_REG_PATH\&lt;doNotShowName&gt; is 0 the box is not shown and defaultResult is
    /// returned at once.
    /// </summary>
    public static class MessageBoxWithDoNotShowLogic
    {
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton button, MessageBoxImage image,
            string doNotShowName, MessageBoxResult defaultResult, bool topmost, double width,
            string okText, string cancelText, string yesText, string noText, string title = null, string doNotShowText = null)
        {
            if (!RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, doNotShowName, true))
            {
                return defaultResult;
            }

            return ShowBox(owner, message, title, button, image, defaultResult, topmost);
        }

        /// <summary>
        /// WPF's MessageBox: the button captions are its own; the box has no owner when owner is
        /// null or when it is topmost.
        /// </summary>
        internal static MessageBoxResult ShowBox(Window owner, string message, string title, MessageBoxButton button,
            MessageBoxImage image, MessageBoxResult defaultResult, bool topmost)
        {
            title ??= DTMessageBox.DTMessageBox.DEFAULT_TITLE;
            if (owner == null || topmost)
            {
                return MessageBox.Show(message, title, button, image, defaultResult,
                    topmost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None);
            }

            return MessageBox.Show(owner, message, title, button, image, defaultResult);
        }
    }
}
