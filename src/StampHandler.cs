/*
 * Once all four direction flags from StampColliderChecker are true, spawns the prefab where a ray
 * cast straight down for up to 1 unit hits. It then resets every flag, whether or not the ray hit.
 */
using Autohand;
using System.Linq;
using UnityEngine;

public class StampHandler : MonoBehaviour
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private Vector3 rotationOffset;

    private bool[] ableToStamp = new bool[4];

    private void Update()
    {
        if (ableToStamp.All(x => x))
        {
            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 1f))
            {
                // Faces into the hit surface, subtracts the Inspector offset, then adds the
                // stamper's own yaw; the copy is placed 0.005 units above the hit point.
                Vector3 hitRotation = Quaternion.LookRotation(-hit.normal).eulerAngles - rotationOffset;
                hitRotation.y += transform.eulerAngles.y;
                Instantiate(prefab, new Vector3(hit.point.x, hit.point.y + 0.005f, hit.point.z), Quaternion.Euler(hitRotation));
            }
            ableToStamp = new bool[4];
        }
    }

    public void StampColliderStatusUpdate(StampColliderDirection direction, bool onSurface)
    {
        ableToStamp[(int)direction] = onSurface;
    }
}
