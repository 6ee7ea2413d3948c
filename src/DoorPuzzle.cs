/*
 * Opens a door once every circle is turned within rotationOffset degrees of zero yaw. CheckCircles
 * is called from outside and sets end. Update then disables grabbing on each circle and starts a
 * coroutine that waits movementDelay and lowers the door at movementSpeed per second until it
 * reaches yEndValue.
 */
using System.Collections;
using UnityEngine;

public class DoorPuzzle : MonoBehaviour
{
    [Header("door movement")]
    [SerializeField]
    private Transform door;

    [SerializeField]
    private float yEndValue;

    [SerializeField]
    private float movementSpeed = 3;

    [SerializeField]
    private float movementDelay = 1;

    [Header("circle puzzle")]
    [SerializeField]
    private Transform[] circles;

    [SerializeField]
    private float rotationOffset = 2;

    private bool end;

    private float beginY;

    // Start is called before the first frame update
    void Start()
    {
        // The start height; each frame the door's y is clamped between yEndValue and this value.
        beginY = door.position.y;
    }

    public void CheckCircles()
    {
        int correctPlacedCircles = 0;

        foreach (Transform circle in circles)
        {
            // localEulerAngles wraps to 0–360, so both sides of zero are checked: with an offset
            // of 2, angles of 1.5 and 358.5 count but 3 doesn't.
            if (circle.localEulerAngles.y < rotationOffset)
                correctPlacedCircles++;
            else if (circle.localEulerAngles.y > 360 - rotationOffset)
                correctPlacedCircles++;
        }

        // An empty circles array counts as solved, because 0 equals the length.
        end = correctPlacedCircles == circles.Length;
    }

    void Update()
    {
        if (!end) { return; }

        LockSolution();
    }

    void LockSolution()
    {
        foreach (Transform circle in circles)
        {
            circle.GetComponent<Autohand.Grabbable>().enabled = false;
        }
        StartCoroutine(OpenDoor());
        // Cleared so the next frame doesn't start a second coroutine.
        end = false;
    }

    private IEnumerator OpenDoor()
    {
        yield return new WaitForSeconds(movementDelay);
        do
        {
            // When yEndValue is below the start height, clamping lands exactly on yEndValue, which
            // lets the exact comparison end the loop.
            float nextY = Mathf.Clamp(door.position.y - Time.deltaTime * movementSpeed, yEndValue, beginY);
            door.position = new Vector3(door.position.x, nextY, door.position.z);

            yield return null;
        } while (door.position.y != yEndValue);
    }
}
