/// <summary>
/// Horizontal alignment choices: left, center or right.
/// </summary>
public enum EAlignDirection
{
    Left,
    Center,
    Right,
}
