/*
 * Groups puzzle walls by button colour so that a button can flip or lower every wall of one colour
 * at once. Awake maps each configured colour to the BtnPuzzleWall components under its parent. The
 * public methods cast an int to the colour enum and call that group's walls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BtnColorPair
{
    [SerializeField] Transform btnColorParent;
    [SerializeField] BtnColorOption btnColor;

    public Transform BtnColorParent { get { return btnColorParent; } }
    public BtnColorOption BtnColor { get { return btnColor; } }

    public enum BtnColorOption
    {
        None,
        Red, 
        Blue,
        Grey
    }
}

public class BtnPuzzleController : MonoBehaviour
{
    [SerializeField] BtnColorPair[] btnColorPairs;

    Dictionary<BtnColorPair.BtnColorOption, BtnPuzzleWall[]> btnPairs = new Dictionary<BtnColorPair.BtnColorOption, BtnPuzzleWall[]>();

    private void Awake()
    {
        foreach (var btnColorPair in btnColorPairs)
        {
            // Dictionary.Add throws on a repeated key, so each colour may appear only once in
            // btnColorPairs.
            btnPairs.Add(btnColorPair.BtnColor, btnColorPair.BtnColorParent.GetComponentsInChildren<BtnPuzzleWall>());
        }
    }

    public void ChangeColorState(int colorEnumNr)
    {
        BtnColorPair.BtnColorOption colorOption = (BtnColorPair.BtnColorOption)colorEnumNr;

        // An int with no configured colour, such as 0 for None, makes this indexer throw
        // KeyNotFoundException.
        foreach (var btn in btnPairs[colorOption])
        {
            btn.ChangeState();
        }
    }
    public void DeactivateColor(int colorEnumNr)
    {
        BtnColorPair.BtnColorOption colorOption = (BtnColorPair.BtnColorOption)colorEnumNr;

        foreach (var btn in btnPairs[colorOption])
        {
            btn.LowerWall();
        }
    }
}
