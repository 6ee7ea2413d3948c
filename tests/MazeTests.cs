/*
 * Checks that the maze editor carves a perfect maze, keeps each cell's state when the wall height
 * changes and generates nothing when a cell cannot fit. Maze fills the editor's private fields
 * while its object is inactive and then activates it, and results are read only from the children
 * of the two parent transforms. A maze of 200 with cells of 50 gives 4 by 4 rooms in a 9 by 9 grid
 * of slots.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MazeTests : SceneTest
{
    Transform cubes;
    Transform cells;

    MazeEditor Maze(int mazeSize, int cellSize)
    {
        GameObject go = Inactive("Maze");
        cubes = new GameObject("MazeCubes").transform;
        cells = new GameObject("Cells").transform;
        var prefab = new GameObject("Cell");
        prefab.AddComponent<MazeEditorCube>();
        MazeEditor editor = Add<MazeEditor>(go, "mazeCubesParent", cubes, "mazeEditorCubesParent", cells,
            "mazeEditorCubePrefab", prefab, "mazeCubesMaterial", new Material(), "mazeSize", mazeSize, "cellSize", cellSize);
        go.SetActive(true);
        return editor;
    }

    // The height of the maze cubes under a clickable cell; they must all stand alike.
    float HeightUnder(int row, int col)
    {
        // Cells are a row-major 9 by 9 list: row 2, column 3 is child 21.
        Vector3 at = cells.GetChild(row * 9 + col).position;
        // Maze cubes within 3 on both x and z of the cell count as standing under it.
        float[] heights = Enumerable.Range(0, cubes.childCount).Select(cubes.GetChild)
            .Where(c => Mathf.Abs(c.position.x - at.x) < 3 && Mathf.Abs(c.position.z - at.z) < 3)
            .Select(c => c.localScale.y).Distinct().ToArray();
        // Fails both when no cube is found and when the found cubes differ in height.
        Assert.Single(heights);
        return heights[0];
    }

    [Fact]
    public void GenerateTerrainCarvesAPerfectMaze()
    {
        Maze(200, 50).GenerateTerrain();

        Assert.Equal(81, cells.childCount);
        Assert.Equal(144, cubes.childCount);
        int opened = 0;
        // Slots with an odd row+column sum lie between rooms or on the border; 15 opened among
        // them join 16 rooms as a tree.
        for (int r = 0; r < 9; r++)
            for (int c = 0; c < 9; c++)
                if ((r + c) % 2 == 1 && HeightUnder(r, c) == 10)
                    opened++;
        Assert.Equal(15, opened);

        // Every cell reached from 0,0 through opened walls.
        var seen = new HashSet<(int, int)> { (0, 0) };
        var todo = new Queue<(int, int)>(seen);
        while (todo.Count > 0)
        {
            var (i, j) = todo.Dequeue();
            Assert.Equal(10, HeightUnder(2 * i + 1, 2 * j + 1));
            foreach (var (di, dj) in new[] { (0, 1), (1, 0), (0, -1), (-1, 0) })
            {
                (int, int) next = (i + di, j + dj);
                if (next.Item1 < 0 || next.Item1 > 3 || next.Item2 < 0 || next.Item2 > 3 || seen.Contains(next))
                    continue;
                // The slot between room (i,j) and its neighbour is twice the room plus one, plus
                // the step: from room (1,2) to (1,3) it is slot (3,6).
                if (HeightUnder(2 * i + 1 + di, 2 * j + 1 + dj) == 10 && seen.Add(next))
                    todo.Enqueue(next);
            }
        }
        // All 16 rooms reached with exactly 15 openings means the maze is connected and has no
        // loop.
        Assert.Equal(16, seen.Count);
    }

    [Fact]
    public void UpdateMazeRelaysCubesAtTheNewHeightAndKeepsEveryState()
    {
        MazeEditor editor = Maze(200, 50);
        editor.GenerateTerrain();
        EditorCubeState[] before = Enumerable.Range(0, 81).Select(i => cells.GetChild(i).GetComponent<MazeEditorCube>().CurrentState).ToArray();

        // Only the field changes here; UpdateMaze has to carry the new height into the scene.
        Host.Set(editor, "cellWallHeight", 30);
        editor.UpdateMaze();

        for (int i = 0; i < 81; i++)
        {
            Transform cell = cells.GetChild(i);
            Assert.Equal(before[i], cell.GetComponent<MazeEditorCube>().CurrentState);
            Assert.Equal(30.5f, cell.position.y);
            Assert.Equal(before[i] == EditorCubeState.Wall ? 30 : 10, HeightUnder(i / 9, i % 9));
        }
        Transform wall = cubes.GetChild(0);
        // The first maze cube is centred at 15, half the new height of 30.
        Assert.Equal(15, wall.position.y);
    }

    [Fact]
    public void CellSizeLargerThanMazeSizeGeneratesNothing()
    {
        // A maze of 40 cannot hold a single cell of 50.
        Maze(40, 50).GenerateTerrain();

        Assert.Equal(0, cells.childCount);
        Assert.Equal(0, cubes.childCount);
        Assert.Contains("Cell size too big to generate maze.", Debug.Logs);
    }
}
