/*
 * Moves this object to the follow point's x, z and yaw while keeping its own height, pitch and
 * roll; PauseMenu calls SetNewPos each time it is enabled.
 */
using UnityEngine;

public class PauseMenuAnchor : MonoBehaviour
{
    [SerializeField] Transform followpoint;

    public void SetNewPos()
    {
        transform.position = new Vector3(followpoint.position.x, transform.position.y, followpoint.position.z);
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, followpoint.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }
}
