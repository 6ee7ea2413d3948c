/// <summary>
/// The four sides of a stamp. The values index StampHandler's four-slot array.
/// </summary>
public enum StampColliderDirection
{
    Front,
    Back,
    Left,
    Right
}
