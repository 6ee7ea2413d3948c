using UnityEngine;

public class ShootingTargetCollision : MonoBehaviour
{
    private ShootingTarget target;

    private void Start()
    {
        target = GetComponentInParent<ShootingTarget>();
    }

    //If gets hit by an ammo, go down
    private void OnTriggerEnter(Collider other)
    {
        // Any collider carrying IAmmo counts. A target that is already down ignores hits, so a
        // fall scores once.
        if (other.GetComponent<IAmmo>() && !target.CheckIfDownState())
        {
            target.GoDown();
        }
    }
}
