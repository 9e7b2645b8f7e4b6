using System.Windows;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.View.SecondaryWindows
{
    /// <summary>
    /// A Yes/No question whose answer the user can keep: while the registry flag
    /// CONFIRMATION_REG_PATH\&lt;confirmName&gt; is 0 the box is not shown, and the kept answer
    /// &lt;choicePath&gt;\&lt;choiceName&gt; (1 for Yes, 0 for No; Yes when missing) is returned.
    /// </summary>
    public static class MessageBoxWithRememberMyChoiceLogic
    {
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton button, MessageBoxImage image,
            string confirmName, string choicePath, string choiceName, bool topmost, double width,
            string okText, string cancelText, string yesText, string noText, string title = null)
        {
            if (!RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, confirmName, true))
            {
                return RegistryHelper.GetBool(choicePath, choiceName, true) ? MessageBoxResult.Yes : MessageBoxResult.No;
            }

            return MessageBoxWithDoNotShowLogic.ShowBox(owner, message, title, button, image, MessageBoxResult.None, topmost);
        }
    }
}
