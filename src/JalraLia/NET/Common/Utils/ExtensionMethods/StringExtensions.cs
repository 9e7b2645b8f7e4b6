namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class StringExtensions
    {
        /// <summary>
        /// The string without any of the given characters, e.g. a Guid without braces and dashes.
        /// </summary>
        public static string RemoveCharacters(this string value, params char[] characters)
        {
            return string.Join(string.Empty, value.Split(characters));
        }
    }
}
