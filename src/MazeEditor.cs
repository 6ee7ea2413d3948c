/*
 * Builds a maze from primitive cubes. GenerateTerrain sets gridSize to MazeSize / CellSize and
 * clears both child parents. It then lays out a (2·gridSize+1)² lattice of clickable editor cubes
 * and nine maze cubes per cell: four corner pillars, four wall pieces and a centre ground tile.
 * Finally it carves paths between cells. Every maze cube index goes into exactly one editor cube's
 * CubeIndexes, and ChangeStateOfCubes resizes maze cubes through those lists. UpdateMaze reuses
 * existing children by child index, so it depends on the child order and gridSize left by the last
 * GenerateTerrain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps a side of a cell to its cube's place in the cell's 3×3 block, numbered k × 3 + l with k
/// stepping along z and l along x, so 4 is the ground tile and 0, 2, 6 and 8 are pillars.
/// </summary>
[System.Serializable]
public class CellDataShared
{
    public enum CubePosition
    {
        Top,
        Bottom,
        Left,
        Right
    }

    public string cellIndex;
    public int TopIndex = 7;
    public int BottomIndex = 1;
    public int LeftIndex = 3;
    public int RightIndex = 5;

    public int GetCubePositionIndex(CubePosition position)
    {
        switch (position)
        {
            case CubePosition.Top:
                return TopIndex;
            case CubePosition.Bottom:
                return BottomIndex;
            case CubePosition.Left:
                return LeftIndex;
            case CubePosition.Right:
                return RightIndex;
        }
        // Reached only for a value outside the four named sides; slot 0 is a corner pillar.
        return 0;
    }
}

[System.Serializable]
public class MazeEditor : MonoBehaviour
{
    [SerializeField] private Transform mazeCubesParent;
    [SerializeField] private Material mazeCubesMaterial;
    [Header("Clickable cells")]
    [SerializeField] private Transform mazeEditorCubesParent;
    [SerializeField] private GameObject mazeEditorCubePrefab;
    [Space(10)]
    [SerializeField] private PerlinNoise perlinNoise;
    [Header("Recommended: 0 - 26.500 | Generation time = max 10 seconds (for generating only)")]
    [Space(5)]
    public int CurrentAmount;
    public int MazeSize { get => mazeSize; }
    [SerializeField] private int mazeSize = 1000;
    public int CellSize { get => cellSize; }
    [Header("Grid settings")]
    [SerializeField] private int cellSize = 50;
    [SerializeField] private int cellWallSize = 4;
    [SerializeField] private int cellWallHeight = 20;
    [SerializeField] private int cellGroundHeight = 10;
    /// <summary>
    /// Cells per side, kept serialized so UpdateMaze can reposition objects without a new
    /// GenerateTerrain; 1000 / 50 gives 20.
    /// </summary>
    [SerializeField, HideInInspector] private int gridSize;
    [SerializeField, HideInInspector] private CellDataShared cellDataShared;
    /// <summary>
    /// One entry per editor cube, in the same order as the children of mazeEditorCubesParent, so an
    /// index into it is also a child index.
    /// </summary>
    [SerializeField, HideInInspector] private MazeEditorCubeData[] currentMazeEditorCubes;
    public void GenerateTerrain()
    {
        // Integer division drops any remainder (1000 / 300 gives 3). A cellSize of 0 throws
        // DivideByZeroException, and a cellSize larger than mazeSize gives 0, which is caught
        // below.
        gridSize = MazeSize / CellSize;

        if (gridSize == 0)
        {
            Debug.LogError($"Cell size too big to generate maze.");
            return;
        }

        // Destroy all child objects 
        for (int i = mazeCubesParent.childCount - 1; i >= 0; i--)
            DestroyImmediate(mazeCubesParent.GetChild(i).gameObject);

        // Both loops run from the last child down because DestroyImmediate removes a child at
        // once, which would shift the indexes of the children after it.
        for (int i = mazeEditorCubesParent.childCount - 1; i >= 0; i--)
            DestroyImmediate(mazeEditorCubesParent.GetChild(i).gameObject);

        // GenerateGrid assigns each maze cube to an editor cube, so those must exist first, and
        // GenerateMaze looks cubes up through the lists GenerateGrid fills.
        GenerateMazeEditorCubes();
        GenerateGrid();
        GenerateMaze();
    }

    /// <summary>
    /// Editor cubes sit on a lattice of half-cell steps: even lattice indexes fall on cell borders
    /// and get wall thickness, odd ones fall inside cells. With update set, existing children are
    /// moved and rescaled in creation order instead of new ones being made, and the array is kept.
    /// </summary>
    private void GenerateMazeEditorCubes(bool update = false)
    {
        if (!update)
            currentMazeEditorCubes = new MazeEditorCubeData[(gridSize * 2 + 1) * (gridSize * 2 + 1)];

        for (int currentCounter = 0, i = 0; i <= gridSize * 2; i++)
        {
            for (int j = 0; j <= gridSize * 2; j++)
            {
                // With CellSize 50 and cellWallSize 4, j = 3 gives 3 · 25 + 2 = 77, which is the x
                // of the second cell's ground tile centre (50 + 27).
                float cubeX = j * (CellSize / 2f) + cellWallSize / 2f;
                float cubeZ = i * (CellSize / 2f) + cellWallSize / 2f;
                float cubeScaleX = cellWallSize;
                float cubeScaleZ = cellWallSize;

                if (j % 2 == 1)
                    cubeScaleX = CellSize - cellWallSize * 2f;
                if (i % 2 == 1)
                    cubeScaleZ = CellSize - cellWallSize * 2f;
                // A lattice point inside a cell in both directions gets half the inner width, e.g.
                // (50 − 8) / 2 = 21.
                if (j % 2 == 1 && i % 2 == 1)
                {
                    cubeScaleX = (CellSize - cellWallSize * 2f) / 2f;
                    cubeScaleZ = (CellSize - cellWallSize * 2f) / 2f;
                }

                // The y scale is 1 and the centre sits 0.5 above cellWallHeight, so each editor
                // cube rests on top of full-height walls.
                Vector3 cubeCoord = new Vector3(cubeX + transform.position.x, cellWallHeight + 0.5f, cubeZ + transform.position.z);
                Vector3 cubeScale = new Vector3(cubeScaleX, 1, cubeScaleZ);

                if (update)
                {
                    Transform cube = mazeEditorCubesParent.GetChild(currentCounter++);
                    cube.position = cubeCoord;
                    cube.localScale = cubeScale;
                }
                else
                {
                    // The stored Position leaves out the maze object's own position, matching the
                    // local coordinates GenerateGrid passes to AddCubeToClosestEditorCube.
                    GameObject obj = Instantiate(mazeEditorCubePrefab, cubeCoord, Quaternion.identity, mazeEditorCubesParent);
                    obj.transform.localScale = cubeScale;

                    //Gets added to array to be used for the maze
                    currentMazeEditorCubes[currentCounter++] = new()
                    {
                        Position = new Vector3(cubeX, 0, cubeZ),
                    };
                }
            }
        }
    }

    /// <summary>
    /// Emits cubes cell by cell, row i along z and column j along x, and within each cell in k (z)
    /// then l (x) order. Cell (i, j) therefore owns the nine indexes starting at (i · gridSize + j)
    /// · 9, the numbering ChangeStateOfCubesBetweenCells relies on. With update set, existing
    /// children are repositioned through the same counter.
    /// </summary>
    private void GenerateGrid(bool update = false)
    {
        for (int currentCounter = 0, i = 0; i < gridSize; i++)
        {
            for (int j = 0; j < gridSize; j++)
            {
                //Generate all the cubes for the maze
                for (int k = 0; k < 3; k++)
                {
                    for (int l = 0; l < 3; l++)
                    {
                        EditorCubeState editorState = EditorCubeState.Wall;

                        float cubeX = j * CellSize;
                        float cubeZ = i * CellSize;

                        float cubeScaleX = cellWallSize;
                        float cubeScaleY = cellWallHeight;
                        float cubeScaleZ = cellWallSize;

                        if (l == 1)
                        {
                            // The middle piece fills the gap between the pillars. With CellSize 50
                            // and cellWallSize 4, pillars centred at 4 and 50 span 2–6 and 48–52,
                            // and this piece, centred at 27 with width 42, spans 6–48.
                            cubeX += (cellWallSize + CellSize) / 2f;
                            cubeScaleX = CellSize - cellWallSize * 2;
                        }
                        else
                            cubeX += l == 0 ? cellWallSize : CellSize;

                        if (k == 1)
                        {
                            cubeZ += (cellWallSize + CellSize) / 2f;
                            cubeScaleZ = CellSize - cellWallSize * 2;
                        }
                        else
                            cubeZ += k == 0 ? cellWallSize : CellSize;

                        // The piece in the middle both ways is the cell's ground tile, lower than
                        // the walls and marked Ground; the other eight start as Wall.
                        if (l == 1 && k == 1)
                        {
                            cubeScaleX = CellSize - cellWallSize * 2;
                            cubeScaleY = cellGroundHeight;
                            cubeScaleZ = CellSize - cellWallSize * 2;

                            editorState = EditorCubeState.Ground;
                        }

                        // The y is half the height so each cube's base sits at world y 0; the maze
                        // object's own height is not added.
                        Vector3 cubeCoord = new Vector3(cubeX + transform.position.x, cubeScaleY / 2f, cubeZ + transform.position.z);
                        Vector3 cubeScale = new Vector3(cubeScaleX, cubeScaleY, cubeScaleZ);

                        if (update)
                            UpdateCube(currentCounter++, cubeCoord, cubeScale);
                        else
                        {
                            //Generate cube in our maze
                            GenerateCube(cubeCoord, cubeScale);

                            //Add current cube to the correct maze editor cube
                            AddCubeToClosestEditorCube(new Vector3(cubeX, 0, cubeZ), currentCounter++, editorState);
                        }
                    }
                }
            }
        }
    }

    private void GenerateCube(Vector3 cubeCoord, Vector3 cubeScale)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.GetComponent<MeshRenderer>().material = mazeCubesMaterial;
        cube.transform.parent = mazeCubesParent;
        cube.transform.position = cubeCoord;
        cube.transform.localScale = cubeScale;
    }

    private void UpdateCube(int cubeIndex, Vector3 cubeCoord, Vector3 cubeScale)
    {
        Transform cube = mazeCubesParent.GetChild(cubeIndex);
        cube.position = cubeCoord;
        cube.localScale = cubeScale;
    }

    /// <summary>
    /// Scans every editor cube for each maze cube, so 20 × 20 cells take 3600 × 1681 distance
    /// checks. Because of &lt;=, a tie goes to the later entry. Wall pieces on either side of a
    /// shared cell border both lie cellWallSize / 2 from the same editor cube, so they share it.
    /// </summary>
    private void AddCubeToClosestEditorCube(Vector3 cubeCoord, int cubeIndex, EditorCubeState state)
    {
        int closestCoordIndex = 0;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < currentMazeEditorCubes.Length; i++)
        {
            Vector3 editorCubeCoord = currentMazeEditorCubes[i].Position;
            float distance = Vector3.Distance(cubeCoord, editorCubeCoord);
            if (distance <= closestDistance)
            {
                closestDistance = distance;
                closestCoordIndex = i;
            }
        }
        currentMazeEditorCubes[closestCoordIndex].CubeIndexes.Add(cubeIndex);

        // SetData runs once for each maze cube assigned here, so the editor cube keeps the values
        // from the last call.
        mazeEditorCubesParent.GetChild(closestCoordIndex).GetComponent<MazeEditorCube>().SetData(this, 
                                                                                            closestCoordIndex,
                                                                                            state);
    }

    /// <summary>
    /// Grows a tree from cell (0, 0). Each pass scans the active list from its newest cell back,
    /// carves from the first cell that still has an open neighbour, appends that neighbour and ends
    /// the pass. Cells with no open neighbour stay in the list and are skipped. The gridSize²
    /// passes cover the gridSize² − 1 cells that can be added.
    /// </summary>
    private void GenerateMaze()
    {
        List<Vector2Int> activeCells = new() { Vector2Int.zero };
        bool[,] cellsInsideMaze = new bool[gridSize, gridSize];
        cellsInsideMaze[0, 0] = true;

        for (int i = 0; i < cellsInsideMaze.Length; i++)
        {
            for (int j = activeCells.Count - 1; j >= 0; j--)
            {
                Vector2Int currentCoord = activeCells[j];
                Vector2Int nextCoord = GetNextCoord(currentCoord, cellsInsideMaze);

                // Zero means no neighbour was found; (0, 0) is marked inside the maze before any
                // pass, so it is never a real candidate.
                if (nextCoord == Vector2Int.zero)
                    continue;

                ChangeStateOfCubesBetweenCells(currentCoord, nextCoord);
                activeCells.Add(nextCoord);
                cellsInsideMaze[nextCoord.x, nextCoord.y] = true;
                break;
            }
        }
    }

    /// <summary>
    /// Checks the four neighbours in the order +y, −y, −x, +x and returns the open one with the
    /// largest Perlin value. A candidate must score above 0 and above every earlier one, so a tie
    /// keeps the earlier neighbour, and if none scores above 0 the result is zero.
    /// </summary>
    private Vector2Int GetNextCoord(Vector2Int currentCoord, bool[,] cellsInsideMaze)
    {
        Vector2Int[] coords = new Vector2Int[4]
        {
            new Vector2Int(currentCoord.x, currentCoord.y + 1),
            new Vector2Int(currentCoord.x, currentCoord.y - 1),
            new Vector2Int(currentCoord.x - 1, currentCoord.y),
            new Vector2Int(currentCoord.x + 1, currentCoord.y)
        };

        float currentValue = 0;
        Vector2Int nextCoord = Vector2Int.zero;

        for (int i = 0; i < coords.Length; i++)
        {
            float perlinValue = perlinNoise.GetPerlinNoiseValue(coords[i]);
            if (IsNextCoordPossible(coords[i], cellsInsideMaze) && perlinValue > currentValue)
            {
                currentValue = perlinValue;
                nextCoord = coords[i];
            }
        }

        return nextCoord;
    }

    private bool IsNextCoordPossible(Vector2Int nextCoord, bool[,] cellsInsideMaze)
    {
        if (nextCoord.x < 0 || nextCoord.x >= gridSize || nextCoord.y < 0 | nextCoord.y >= gridSize)
            return false;

        return !cellsInsideMaze[nextCoord.x, nextCoord.y];
    }

    /// <summary>
    /// Finds the first cell's wall cube on the side facing the second cell and switches the editor
    /// cube holding it to Ground. For gridSize 20, cells (2, 3) and (3, 3) differ in x with 2 &lt;
    /// 3, so Top gives 7 and the index is 2 · 180 + 3 · 9 + 7 = 394.
    /// </summary>
    private void ChangeStateOfCubesBetweenCells(Vector2Int cellCoord_1, Vector2Int cellCoord_2)
    {
        int cubeIndex = cellDataShared.GetCubePositionIndex(GetCubePosition(cellCoord_1, cellCoord_2));
        int cubeIndexDebugIndex = (cellCoord_1.x * gridSize * 9) + cellCoord_1.y * 9 + cubeIndex;

        int cubeEditorIndex = -1;
        for (int i = 0; i < currentMazeEditorCubes.Length; i++)
        {
            foreach (int index in currentMazeEditorCubes[i].CubeIndexes)
            {
                if (index == cubeIndexDebugIndex)
                {
                    mazeEditorCubesParent.GetChild(i).GetComponent<MazeEditorCube>().ChangeStateOfWall(EditorCubeState.Ground);
                    break;
                }
            }
            if (cubeEditorIndex != -1)
                break;
        }
    }

    /// <summary>
    /// x counts rows along z, so a higher x in the second cell means the +z side (Top). Otherwise y
    /// counts columns along x, and a lower y in the second cell means the −x side (Left).
    /// </summary>
    private CellDataShared.CubePosition GetCubePosition(Vector2 cellCoord_1, Vector2 cellCoord_2)
    {
        if (cellCoord_1.x != cellCoord_2.x)
            return cellCoord_1.x < cellCoord_2.x ? CellDataShared.CubePosition.Top : CellDataShared.CubePosition.Bottom;
        else
            return cellCoord_1.y > cellCoord_2.y ? CellDataShared.CubePosition.Left : CellDataShared.CubePosition.Right;
    }

    /// <summary>
    /// Sets every maze cube owned by the listed editor cubes to the height for the state:
    /// cellWallHeight for Wall, cellGroundHeight for Ground, and 0.01 for anything else, including
    /// the default Hole. With heightUpdate set, each editor cube's own CurrentState replaces the
    /// argument and the editor cube is put back at cellWallHeight + 0.5.
    /// </summary>
    public void ChangeStateOfCubes(List<int> EditorCubeIndexes, bool heightUpdate, EditorCubeState state = EditorCubeState.Hole)
    {
        foreach (int editorCubeIndex in EditorCubeIndexes)
        {
            Transform editorCube = null;
            if (heightUpdate)
            {
                editorCube = mazeEditorCubesParent.GetChild(editorCubeIndex);
                state = editorCube.GetComponent<MazeEditorCube>().CurrentState;
            }

            float newHeight = 0.01f;
            switch (state)
            {
                case EditorCubeState.Wall:
                    newHeight = cellWallHeight;
                    break;
                case EditorCubeState.Ground:
                    newHeight = cellGroundHeight;
                    break;
            }
            if (heightUpdate)
                editorCube.position = new Vector3(editorCube.position.x, cellWallHeight + 0.5f, editorCube.position.z);

            foreach (int cubeIndex in currentMazeEditorCubes[editorCubeIndex].CubeIndexes)
            {
                Transform mazeCube = mazeCubesParent.GetChild(cubeIndex);
                // Centring at half the height keeps the base at y 0 whatever the new height.
                mazeCube.position = new Vector3(mazeCube.position.x, newHeight / 2, mazeCube.position.z);
                mazeCube.localScale = new Vector3(mazeCube.localScale.x, newHeight, mazeCube.localScale.z);
            }
        }
    }

    /// <summary>
    /// The update passes move and scale children by index and reset heights to full wall and ground
    /// sizes, then ChangeStateOfCubes restores each editor cube's stored state. gridSize is not
    /// recomputed here, so the child counts must still match the last GenerateTerrain.
    /// </summary>
    public void UpdateMaze()
    {
        GenerateMazeEditorCubes(true);
        GenerateGrid(true);

        List<int> EditorCubeIndexes = new List<int>();
        for (int i = 0; i < mazeEditorCubesParent.childCount; i++)
        {
            EditorCubeIndexes.Add(mazeEditorCubesParent.GetChild(i).GetComponent<MazeEditorCube>().Index);
        }

        ChangeStateOfCubes(EditorCubeIndexes, true);
    }
}

/// <summary>
/// Position is in maze-local coordinates at y 0; CubeIndexes holds the child indexes under
/// mazeCubesParent of the maze cubes this editor cube controls.
/// </summary>
[System.Serializable]
public class MazeEditorCubeData
{
    public Vector3 Position;
    public List<int> CubeIndexes = new List<int>();
}
