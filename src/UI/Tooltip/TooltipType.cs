namespace UI.Tooltip
{
    /// <summary>
    /// The kinds of tooltip panel a scene may hold, one controller each.
    /// </summary>
    public enum TooltipType
    {
        Generic
    }
}
