/*
 * Asks MonologueManager to play monologueKey each time a collider carrying an AutoHandPlayer
 * enters the box trigger. Whether the clip actually plays again is decided by the manager.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class MonologueColliderTrigger : MonoBehaviour
{
    [SerializeField] string monologueKey;
    
    private void Start()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Autohand.AutoHandPlayer>() != null)
        {
            MonologueManager.Instance.PlayMonologue(monologueKey);
        }
    }
}
