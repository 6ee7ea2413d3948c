/*
 * A runtime snapshot of an AmmoBase whose constructor copies each value once. Later edits to the
 * asset's number fields don't reach an existing instance, but AmmoInfo stays the same shared
 * object. IAmmo.Init then copies these values onto the projectile component.
 */
using UnityEngine;

public class AmmoStats
{
    #region GETTERS
    public AmmoInfo AmmoInfo => ammoInfo;
    public int Damage => damage;
    public float Speed => speed;
    public int MaxRange => maxRange;
    public LayerMask CollideWith => collideWith;
    public int CritChance => critChance;
    public float CritDamageMultiplier => critDamageMultiplier;
    public float ExplosionRadius => explosionRadius;
    #endregion

    private AmmoInfo ammoInfo;
    private int damage;
    private float speed;
    private int maxRange;
    private LayerMask collideWith;
    private int critChance;
    private float critDamageMultiplier;
    private float explosionRadius;

    /// <summary>
    /// The first line dereferences ammoBase, so a null argument throws NullReferenceException
    /// before any field is set.
    /// </summary>
    public AmmoStats(AmmoBase ammoBase)
    {
        this.ammoInfo = ammoBase.AmmoInfo;
        this.damage = ammoBase.BaseDamage;
        this.speed = ammoBase.Speed;
        this.maxRange = ammoBase.MaxRange;
        this.collideWith = ammoBase.CollideWith;
        this.critChance = ammoBase.CritChance;
        this.critDamageMultiplier = ammoBase.CritDamageMultiplier;
        this.explosionRadius = ammoBase.ExplosionRadius;
    }
}
