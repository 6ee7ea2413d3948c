using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One clickable cell above the maze. It keeps its slot in the editor and its state, and has the
/// editor re-height the maze cubes it controls when the state changes.
/// </summary>
public class MazeEditorCube : MonoBehaviour
{
    [SerializeField] private MazeEditor editor;
    [SerializeField] private int index;
    [SerializeField] private EditorCubeState currentState;

    public int Index { get => index; }
    public EditorCubeState CurrentState { get => currentState; }

    public void SetData(MazeEditor editor, int index, EditorCubeState state)
    {
        this.editor = editor;
        this.index = index;
        currentState = state;
    }

    public void ChangeStateOfWall(EditorCubeState state)
    {
        currentState = state;
        editor.ChangeStateOfCubes(new List<int> { index }, false, state);
    }
}
