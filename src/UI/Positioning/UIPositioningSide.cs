namespace UI.Positioning
{
    /// <summary>
    /// Side of a source a pop-up is placed on.
    /// </summary>
    public enum UIPositioningSide
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
