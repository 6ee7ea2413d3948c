/*
 * A collider under a GunShot that enters this trigger refills that gun at once, unless the gun
 * reloads by charge.
 */
using UnityEngine;

public class ReloadTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<GunShot>() == null) return;

        if (other.GetComponentInParent<GunShot>().ReloadByCharge) return;

        other.GetComponentInParent<GunShot>().Reload();
    }
}
