using System;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Tells localized objects that the language of the texts has changed, so they refresh them.
    /// </summary>
    public class TranslationManager
    {
        public static TranslationManager Instance { get; } = new TranslationManager();

        public event EventHandler LanguageChanged;

        private TranslationManager()
        {
        }
    }
}
