/*
 * When a collider on layer 14 enters this trigger, moves and turns the AutoHandPlayer to the
 * location transform's position and rotation; other layers are ignored.
 */
using Autohand;
using UnityEngine;

public class PortalPlaneTeleporter : MonoBehaviour
{
    [SerializeField] private Transform location;

    private int triggerLayer = 14;
    

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == triggerLayer)
        {
            AutoHandPlayer.Instance.SetPosition(location.position);
            AutoHandPlayer.Instance.SetRotation(location.rotation);
        }
    }
}
