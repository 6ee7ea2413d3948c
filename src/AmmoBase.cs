/*
 * Holds one ammo type's settings as a Unity asset and exposes them read-only. AmmoStats copies
 * each of these values into a runtime object, and the AmmoInfo object itself is shared rather than
 * copied.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Ammo", menuName = "MazeMayhem/Weapons/Create a new Ammo")]
public class AmmoBase : ScriptableObject
{
    [SerializeField] private AmmoInfo ammoInfo;
    [SerializeField] private int baseDamage;
    [SerializeField] private float speed;
    [SerializeField] private int maxRange;
    [SerializeField] private LayerMask collideWith;

    /// <summary>
    /// Treated as a percentage; the Range attribute only limits the Inspector slider to 0–100.
    /// </summary>
    [Range(0, 100)]
    [SerializeField] private int critChance;

    [SerializeField] private float critDamageMultiplier = 2;

    [Header("AOE damage (Optional)")]
    [SerializeField] private float explosionRadius;

    #region GETTERS
    public AmmoInfo AmmoInfo => ammoInfo;
    public int BaseDamage => baseDamage;
    public float Speed => speed;
    public int MaxRange => maxRange;
    public LayerMask CollideWith => collideWith;
    public int CritChance => critChance;
    public float CritDamageMultiplier => critDamageMultiplier;
    public float ExplosionRadius => explosionRadius;
    #endregion
}
