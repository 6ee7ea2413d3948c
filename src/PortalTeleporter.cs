using UnityEngine;

public class PortalTeleporter : MonoBehaviour
{
    public Transform player;
    public Transform receiver;

    private bool inRange = false;

    void Update()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        print(other.gameObject.name);

        if (other.GetComponent<CharacterMovement>())
        {
            Teleport();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<CharacterMovement>())
        {
            inRange = false;
        }
    }

    private void Teleport()
    {
        // Teleports only when the player lies on the negative side of the portal's up axis.
        Vector3 portalToPlayer = player.position - transform.position;

        // Use a dot product to see if player is behind the center of the portal
        if (Vector3.Dot(transform.up, portalToPlayer) < 0)
        {
            // Quaternion.Angle is unsigned 0..180, so rotationDiff ends in 0..180: portals 30
            // degrees apart give 150.
            float rotationDiff = -Quaternion.Angle(transform.rotation, receiver.rotation);
            rotationDiff += 180;
            // Sets an absolute yaw rather than adding to the player's current one.
            player.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(0, rotationDiff, 0));

            Vector3 positionOffset = Quaternion.Euler(0, rotationDiff, 0) * portalToPlayer;
            // The offset is rotated by the same yaw and reapplied at the receiver.
            player.position = receiver.position + positionOffset;
            inRange = false;
        }
    }
}
