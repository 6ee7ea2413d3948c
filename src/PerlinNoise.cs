using UnityEngine;

/// <summary>
/// Noise over the maze grid. MazeEditor carves towards the free neighbour with the highest value.
/// </summary>
[System.Serializable]
public class PerlinNoise
{
    // A scale that is not a whole number keeps neighbouring cells off the same lattice value.
    [SerializeField] private float scale = 0.37f;
    [SerializeField] private Vector2 offset = new Vector2(0.5f, 0.5f);

    public float GetPerlinNoiseValue(Vector2Int coord)
    {
        return Mathf.PerlinNoise(coord.x * scale + offset.x, coord.y * scale + offset.y);
    }
}
