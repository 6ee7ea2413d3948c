/*
 * Base for guns whose object also carries GunStats, which is fetched in Awake. Shoot plays the
 * fire sound while CurrentAmmo is above zero and the empty sound otherwise; subclasses call it
 * first and then handle ammo. AmmoCheckEmpty is true only for exactly zero.
 */
using UnityEngine;

public class IGun : MonoBehaviour
{
    private Transform target;
    private GunStats gunStats;
    public Transform Target { get => target;}
    public GunStats GunStats { get => gunStats; }

    private void Awake()
    {
        gunStats = GetComponent<GunStats>();
    }

    public void LockOnTarget() 
    {
    }
    public virtual void Shoot() 
    {
        if (gunStats.CurrentAmmo > 0)
        {
            AudioManager.Instance.PlaySound(gameObject, this.GunStats.GunInfo.FireSoundName);
            return;
        }
        AudioManager.Instance.PlaySound(gameObject, this.GunStats.GunInfo.EmptySoundName);
    }
    public virtual void Reload() { }

    public bool AmmoCheckEmpty(int ammo)
    {
        if (ammo == 0)
        {
            return true;
        }
        return false;
    }
}
