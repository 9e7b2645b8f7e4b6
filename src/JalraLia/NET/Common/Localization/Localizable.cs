namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// A text given by its string id; Value is the text in the current language.
    /// </summary>
    public class Localizable
    {
        private readonly int _stringId;

        public string Value => DTLocalization.GetString(_stringId);

        public Localizable(int stringId)
        {
            _stringId = stringId;
        }
    }
}
