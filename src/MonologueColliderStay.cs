/*
 * Asks MonologueManager to play monologueKey the first time a collider carrying an AutoHandPlayer
 * enters the trigger. The once flag ignores every later entry.
 */
using UnityEngine;

public class MonologueColliderStay : MonoBehaviour
{
    [SerializeField] string monologueKey;
    bool once = false;

    void Start()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<Autohand.AutoHandPlayer>() != null && !once)
        {
            once = true;
            MonologueManager.Instance.PlayMonologue(monologueKey);
        }
    }
}
