/// <summary>
/// Four directions plus Unknown, which is value 0 and the default.
/// </summary>
public enum MoveDirection
{
    Unknown,
    Left,
    Right,
    Top,
    Bottom,
}
