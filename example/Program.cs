// Starts the maze editor as the Unity host would: builds its scene, sets the maze size and cell
// size from the two arguments, generates the terrain and prints the maze seen from above.
using System;
using System.Reflection;
using StandIn;
using UnityEngine;

const int wallHeight = 20;
const int groundHeight = 10;

var maze = new GameObject("Maze");
maze.SetActive(false);
var cubes = new GameObject("MazeCubes").transform;
var cells = new GameObject("MazeEditorCubes").transform;
var cellPrefab = new GameObject("MazeEditorCube");
cellPrefab.AddComponent<MazeEditorCube>();
MazeEditor editor = maze.AddComponent<MazeEditor>();
Host.Set(editor, "mazeCubesParent", cubes);
Host.Set(editor, "mazeEditorCubesParent", cells);
Host.Set(editor, "mazeEditorCubePrefab", cellPrefab);
Host.Set(editor, "mazeCubesMaterial", new Material());
Host.Set(editor, "mazeSize", int.Parse(args[0]));
Host.Set(editor, "cellSize", int.Parse(args[1]));
Host.Set(editor, "cellWallHeight", wallHeight);
Host.Set(editor, "cellGroundHeight", groundHeight);
maze.SetActive(true);

editor.GenerateTerrain();

// One character per clickable cell, read from the maze cubes it controls; high z on top.
var cellData = (MazeEditorCubeData[])typeof(MazeEditor)
    .GetField("currentMazeEditorCubes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
int side = (int)Math.Round(Math.Sqrt(cellData.Length));
for (int row = side - 1; row >= 0; row--)
{
    var line = new char[side];
    for (int col = 0; col < side; col++)
    {
        float height = cubes.GetChild(cellData[row * side + col].CubeIndexes[0]).localScale.y;
        line[col] = height == wallHeight ? '#' : height == groundHeight ? '.' : '?';
    }
    Console.WriteLine(new string(line));
}
