/*
 * Byte widths named after C++ types; BOOLEAN_SIZE also sets struct packing.
 */
namespace XBEliteWPF.Infrastructure
{
    public static class CppValueSizes
    {
        public const int BOOLEAN_SIZE = 1;

        public const int USHORT_SIZE = 2;

        public const int SHORT_SIZE = 2;

        public const int UCHAR_SIZE = 1;

        public const int WCHAR_SIZE = 2;

        /// <summary>
        /// Four bytes, unlike C#'s eight-byte ulong; ULONG64_SIZE matches C#'s ulong.
        /// </summary>
        public const int ULONG_SIZE = 4;

        public const int ULONG64_SIZE = 8;
    }
}
