namespace Sprouts
{
    /// <summary>
    /// When a sprout's effect fires: at every round start while it grows, or once when the player harvests it.
    /// </summary>
    public enum SproutFiringMode
    {
        ON_HARVEST = 0,
        EVERY_ROUND = 1,
    }
}
