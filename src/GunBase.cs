/*
 * Read-only gun configuration kept as an asset, created from the CreateAssetMenu entry. GunStats
 * copies these values into per-gun fields when it is enabled, and the guns read them from there.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Gun", menuName = "MazeMayhem/Weapons/Gun/Create new Gun")]
public class GunBase : ScriptableObject
{
    [Header("Gun Properties")]
    [SerializeField] private GunInfo gunInfo;
    [SerializeField] private int maxAmmo;
    [SerializeField] private AmmoBase ammo;
    [SerializeField] private float recoilForce;

    [Header("Reloading Properties")]
    [SerializeField] private bool chargeReload;
    [SerializeField] private bool shootWhileReloading;
    /// <summary>
    /// Seconds to refill from empty to full; the charge coroutine spreads this time evenly over
    /// MaxAmmo rounds.
    /// </summary>
    [SerializeField] private float totalChargeTime;
    [SerializeField] private float delayBeforeChargeReload;
    [SerializeField] private float delayWhenEmpty;

    public GunInfo GunInfo { get => gunInfo;}
    public int MaxAmmo { get => maxAmmo;}
    public AmmoBase Ammo { get => ammo;}
    public float RecoilForce { get => recoilForce; }
    public bool ChargeReload { get => chargeReload;}
    public bool ShootWhileReloading { get => shootWhileReloading;}
    public float TotalChargeTime { get => totalChargeTime; }
    public float DelayBeforeChargeReload { get => delayBeforeChargeReload; }
    public float DelayWhenEmpty { get => delayWhenEmpty; }
}
