/// <summary>
/// Four directions numbered 1 to 4 clockwise from UP, with NONE as 0; UP is 1 while
/// TileRotationEnum.N is 0, so casting between them shifts by one.
/// </summary>
public enum Direction
{
    NONE = 0,
    UP = 1,
    RIGHT = 2,
    DOWN = 3,
    LEFT = 4,
}
