/// <summary>
/// Entry modes for showing something: none, slide, zoom or fade, with DO_NOTHING as the default 0.
/// </summary>
public enum EntryMode
{
    DO_NOTHING = 0,
    SLIDE = 1,
    ZOOM = 2,
    FADE = 3,
}
