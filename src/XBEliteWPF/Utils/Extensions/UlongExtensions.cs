namespace XBEliteWPF.Utils.Extensions
{
    public static class UlongExtensions
    {
        /// <summary>
        /// Sets (or clears) bit number bit, 0 to 63, of the value in place.
        /// </summary>
        public static void SetBit(this ref ulong value, int bit, bool set)
        {
            if (set)
                value |= 1UL << bit;
            else
                value &= ~(1UL << bit);
        }
    }
}
