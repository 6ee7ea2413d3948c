/// <summary>
/// What a clickable cell makes of the maze cubes under it: wall height, ground height, or flat.
/// </summary>
public enum EditorCubeState
{
    Wall,
    Ground,
    Hole
}
