/*
 * Keeps this transform over followpoint every frame. It copies followpoint's x, z and yaw while
 * keeping its own height, pitch and roll.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    [SerializeField]
    private Transform followpoint;

    void Update()
    {
        Follow();
    }

    void Follow()
    {
        transform.position = new Vector3(followpoint.position.x, transform.position.y, followpoint.position.z);
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, followpoint.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
    }
}
