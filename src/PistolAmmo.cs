using System.Collections;
using UnityEngine;

/// <summary>
/// Pooled bullet. Speed, MaxRange, CollideWith and AmmoInfo come from IAmmo.
/// </summary>
public class PistolAmmo : IAmmo
{
    private TrailRenderer trail;
    private Rigidbody rb;

    private void Awake()
    {
        trail = GetComponent<TrailRenderer>();
        rb = GetComponent<Rigidbody>();
    }

    public override void Fire()
    {
        base.Fire();

        //Clear previous trailrenderer to smooth out the bullets

        if (trail != null)
        {
            // A reused bullet still holds its old trail; clearing it stops a streak from its last
            // position to the new muzzle.
            trail.Clear();
        }

        //Set the bullets forward velocity
        rb.velocity = transform.forward * Speed;

        StartCoroutine(DisableBulletAfterDistance());
    }

    /// <summary>
    /// Range is the straight-line distance from the launch point, checked once per frame, so the
    /// bullet can pass MaxRange by one frame's travel.
    /// </summary>
    IEnumerator DisableBulletAfterDistance()
    {
        Vector3 initialPos = transform.position;
        float traveledDistance = 0;

        while (traveledDistance < MaxRange)
        {
            traveledDistance = Vector3.Distance(initialPos, transform.position);
            yield return null;
        }

        //Stop bullet from moving forward except gravity for realism
        if (trail != null)
        {
            rb.velocity = transform.forward * 0;

            // Waiting the trail's lifetime lets the trail fade out before the bullet goes back to
            // the pool.
            yield return new WaitForSeconds(trail.time);
        }


        Disable();
    }



    private void OnCollisionEnter(Collision collision)
    {
        //Get collision layer it hit
        var layer = collision.gameObject.GetComponentInParent<Transform>().gameObject.layer;

        //Check if it hit an item with that layer
        if ((CollideWith.value & (1 << layer)) > 0)
        {
            // Runs on the pooler, so the bullet's return does not stop it.
            ObjectPooler.Instance.StartCoroutine(PlayImpactEffect(collision));

            //Stop bullet and wait for the trailrenderer to leave
            if (trail != null)
            {
                rb.velocity = transform.forward * 0;
            }

            // Without a trail, the bullet is returned at once. A return that the range check or an
            // earlier hit scheduled is dropped first, so the bullet goes back to the pool once.
            StopAllCoroutines();
            CancelInvoke("Disable");
            Invoke("Disable", trail != null ? trail.time : 0f);
        }
    }

    IEnumerator PlayImpactEffect(Collision col)
    {
        GameObject impacteffect = ObjectPooler.Instance.GetPoolObject(AmmoInfo.ImpactEffectKey);
        impacteffect.transform.position = col.GetContact(0).point;
        // The effect sits at the first contact point and faces along the surface normal.
        impacteffect.transform.rotation = Quaternion.LookRotation(col.GetContact(0).normal);
        // The effect goes back to the pool after the ammo's ImpactEffectDuration.
        yield return new WaitForSeconds(AmmoInfo.ImpactEffectDuration);

        //Return Impact VFX
        ObjectPooler.Instance.ReturnPoolObject(AmmoInfo.ImpactEffectKey, impacteffect);
    }

    private void Disable()
    {
        //Disable and Reset bullet
        ObjectPooler.Instance.ReturnPoolObject(AmmoInfo.PrefabKey, this.gameObject);
    }
}
