/*
 * An invisible trigger whose renderer is hidden at Start. When a collider on layer 14 enters it,
 * it moves the AutoHandPlayer to respawnPoint's position and rotation.
 */
using Autohand;
using UnityEngine;

public class Respawner : MonoBehaviour
{
    [SerializeField]
    private Transform respawnPoint;
    private int triggerLayer = 14;

    private void Start()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    //If player enters the trigger respawn player
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == triggerLayer)
        {
            AutoHandPlayer.Instance.SetPosition(respawnPoint.position);
            AutoHandPlayer.Instance.SetRotation(respawnPoint.rotation);
        }
    }
}
