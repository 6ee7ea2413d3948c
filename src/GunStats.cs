/*
 * Per-gun copy of a GunBase asset's values, taken again on each OnEnable, so enabling the gun
 * refills CurrentAmmo and clears the buffs. Other scripts read the stats through the properties,
 * and CurrentAmmo is the only one with a setter.
 */
using UnityEngine;

public class GunStats : MonoBehaviour
{
    [SerializeField]
    private GunBase gunBase;
    private GunInfo gunInfo;
    private int maxAmmo;
    private AmmoStats ammoStats;
    private float recoilForce;
    private bool chargeReload;
    private bool shootWhileReloading;
    private float totalChargeTime;
    private float delayBeforeChargeReload;
    private float delayWhenEmpty;

    private int ammoBuff;
    private float rangeBuff;

    private void OnEnable()
    {
        //Set Stats
        gunInfo = gunBase.GunInfo;
        maxAmmo = gunBase.MaxAmmo;
        // Fills from the field rather than the MaxAmmo property, so an ammoBuff left over from
        // before is not counted.
        CurrentAmmo = maxAmmo;
        ammoStats = new AmmoStats(gunBase.Ammo);
        recoilForce = gunBase.RecoilForce;
        chargeReload = gunBase.ChargeReload;
        shootWhileReloading = gunBase.ShootWhileReloading;
        totalChargeTime = gunBase.TotalChargeTime;
        delayBeforeChargeReload = gunBase.DelayBeforeChargeReload;
        delayWhenEmpty = gunBase.DelayWhenEmpty;

        //Reset Buff
        ammoBuff = 0;
        rangeBuff = 0;
    }


    //Getters and Setters
    public GunInfo GunInfo { get => gunInfo; }
    /// <summary>
    /// Buffed maximum: maxAmmo 12 with ammoBuff 3 returns 15, and PistolGun's refill and charge
    /// both use this value.
    /// </summary>
    public int MaxAmmo { get => maxAmmo + ammoBuff; }
    public int CurrentAmmo { get; set; }
    public AmmoStats AmmoStats { get => ammoStats;}
    public float RecoilForce { get => recoilForce; }
    public bool ChargeReload { get => chargeReload; }
    public bool ShootWhileReloading { get => shootWhileReloading;}
    public float TotalChargeTime { get => totalChargeTime; }
    public float DelayBeforeChargeReload { get => delayBeforeChargeReload; }
    public float DelayWhenEmpty { get => delayWhenEmpty; }
}
