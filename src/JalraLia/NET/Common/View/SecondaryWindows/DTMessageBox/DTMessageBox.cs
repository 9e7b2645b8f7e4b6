using System.Windows;
using MessageBox = System.Windows.MessageBox;
using MessageBoxOptions = System.Windows.MessageBoxOptions;

namespace JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox
{
    /// <summary>
    /// The program's message box, shown through WPF's MessageBox with the program name as title.
    /// WPF's box has fixed button captions, so a caption text for the OK button is not shown.
    /// </summary>
    public static class DTMessageBox
    {
        public const string DEFAULT_TITLE = "reWASD";

        public static MessageBoxResult Show(string message, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(message, DEFAULT_TITLE, button, image, null, false);
        }

        public static MessageBoxResult Show(string message, MessageBoxButton button, MessageBoxImage image, string okText, bool topmost)
        {
            return Show(message, DEFAULT_TITLE, button, image, okText, topmost);
        }

        /// <summary>
        /// A topmost box shows above every window, also when the program has no window yet.
        /// </summary>
        public static MessageBoxResult Show(string message, string title, MessageBoxButton button, MessageBoxImage image, string okText, bool topmost)
        {
            return MessageBox.Show(message, title, button, image, MessageBoxResult.None,
                topmost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None);
        }
    }
}
