/*
 * A projectile base component. Init copies an AmmoStats into its own properties, and subclasses
 * override Fire and FireAt. Here Fire does nothing, and FireAt only handles a null target by
 * returning the object to ObjectPooler under the ammo's PrefabKey.
 */
using UnityEngine;

public class IAmmo : MonoBehaviour
{
    #region GETTERS&SETTERS
    public AmmoInfo AmmoInfo { get; private set; }
    public int Damage { get; private set; }
    public float Speed { get; private set; }
    public int MaxRange { get; private set; }
    public LayerMask CollideWith { get; private set; }
    public int CritChance { get; private set; }
    public float CritDamageMultiplier { get; private set; }
    public float ExplosionRadius { get; private set; }
    #endregion

    /// <summary>
    /// Must run before FireAt, which reads AmmoInfo. The AmmoInfo reference copied here is the same
    /// object the AmmoStats and the asset hold.
    /// </summary>
    public void Init(AmmoStats ammoStats)
    {
        this.AmmoInfo = ammoStats.AmmoInfo;
        this.Damage = ammoStats.Damage;
        this.Speed = ammoStats.Speed;
        this.MaxRange = ammoStats.MaxRange;
        this.CollideWith = ammoStats.CollideWith;
        this.CritChance = ammoStats.CritChance;
        this.CritDamageMultiplier = ammoStats.CritDamageMultiplier;
        this.ExplosionRadius = ammoStats.ExplosionRadius;
    }

    public virtual void Fire()
    {
        
    }

    public virtual void FireAt(Transform _target)
    {
        if (_target == null)
        {
            ObjectPooler.Instance.ReturnPoolObject(AmmoInfo.PrefabKey, this.gameObject);
            return;
        }
    }
}
