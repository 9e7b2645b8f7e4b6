namespace DTOverlay
{
    /// <summary>
    /// Where the overlay menu sits on its monitor.
    /// </summary>
    public enum AlignType
    {
        Center,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
    }
}
