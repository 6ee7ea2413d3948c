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
            // The receiver's signed yaw from this portal, turned half way round: a receiver turned
            // 30 degrees gives 210, one turned -30 gives 150.
            float rotationDiff = Vector3.SignedAngle(transform.up, receiver.up, Vector3.up);
            rotationDiff += 180;
            // Added to the player's current yaw.
            player.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(0, rotationDiff, 0) * player.rotation);

            Vector3 positionOffset = Quaternion.Euler(0, rotationDiff, 0) * portalToPlayer;
            // The offset is rotated by the same yaw and reapplied at the receiver.
            player.position = receiver.position + positionOffset;
            inRange = false;
        }
    }
}
