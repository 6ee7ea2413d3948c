/*
 * Pistol built on IGun, held through an Autohand Grabbable, with its stats kept in GunStats. Until
 * it is first grabbed it can spin in place as a display piece. Shoot plays the base sound, spends
 * a round, takes a bullet from the pool, sets it up from AmmoStats and fires it, shows a pooled
 * muzzle effect and pushes the gun's body for recoil. Charge reloading uses the same
 * countdown-and-coroutine pattern as GunShot, with its values read from GunStats.
 */
using System.Collections;
using UnityEngine;
using Autohand;
using TMPro;

public class PistolGun : IGun
{
    [Header("General Settings")]
    [SerializeField]
    private Transform gunTrigger;

    [SerializeField]
    private Transform firePoint;

    [SerializeField]
    private TextMeshProUGUI ammoCount;

    [Header("Rotation Settings")]
    [SerializeField]
    private bool useItemRotation;
    [SerializeField]
    private Vector3 rotationDirection;
    [SerializeField]
    private int rotationSpeed;



    [Header("Linked Items Settings")]
    [SerializeField]
    private GameObject[] otherLinkedItems;

    private Rigidbody rb;
    private Grabbable grabbable;
    private float delay;
    private bool isReloading;
    private bool isUsing;
    private bool rotate;
    private bool notPickedUpOnce;
    private bool reloadDelayReached;
    private bool once;


    #region Initialize

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        grabbable = GetComponent<Grabbable>();

        //Set Ammo when gun spawns
        GunStats.CurrentAmmo = GunStats.MaxAmmo;
        ammoCount.text = GunStats.CurrentAmmo.ToString();
        delay = GunStats.DelayBeforeChargeReload;
    }

    #endregion

    private void Update()
    {
        //Start delay timer before starting to charge ammo
        if (!isUsing && !isReloading && GunStats.CurrentAmmo < GunStats.MaxAmmo && GunStats.ChargeReload)
        {
            delay -= Time.deltaTime;
        }

        //Start recharge after delay reached
        if (delay <= 0 && !reloadDelayReached && GunStats.ChargeReload)
        {
            reloadDelayReached = true;
            StartCoroutine("ReloadCharge");
        }

        //Rotate item
        if (useItemRotation && !once && !notPickedUpOnce)
        {
            // Runs on the first Update when rotation is on. notPickedUpOnce keeps this block from
            // repeating, and once keeps it off after a grab until ResetPickUp.
            notPickedUpOnce = true;

            // Freezing position keeps the ungrabbed gun hovering in place while it turns.
            rb.constraints = RigidbodyConstraints.FreezePosition;
            rotate = true;
        }

        if (rotate)
        {
            // rotationDirection (0,1,0) with rotationSpeed 90 turns the gun 90 degrees per second
            // about its local Y axis.
            transform.Rotate(rotationDirection * rotationSpeed * Time.deltaTime);
        }
    }

    public override void Shoot()
    {
        // The base sound is chosen from the ammo count before this shot, so the last round still
        // plays the fire sound.
        base.Shoot();

        delay = GunStats.DelayBeforeChargeReload;

        //Check if there is ammo
        if (AmmoCheckEmpty(GunStats.CurrentAmmo)) return;

        //if we are reloading and we can shoot while reloading, stop reloading and shoot
        if (GunStats.CurrentAmmo > 0 && isReloading)
        {
            if (!GunStats.ShootWhileReloading) return;

            StopCoroutine("ReloadCharge");
            isReloading = false;
            reloadDelayReached = false;
        }

        //Actual Shooting
        GunStats.CurrentAmmo--;
        ammoCount.text = GunStats.CurrentAmmo.ToString();



        //Start Reload Coroutine
        if (GunStats.ChargeReload && GunStats.CurrentAmmo == 0)
        {
            StartCoroutine("ReloadCharge");
        }




        //Spawn bullet
        GameObject bullet = ObjectPooler.Instance.GetPoolObject(GunStats.AmmoStats.AmmoInfo.PrefabKey);
        // Position and rotation are set before Fire, which sends the bullet along its own forward
        // axis.
        bullet.transform.position = firePoint.position;
        bullet.transform.rotation = firePoint.rotation;

        //Get muzzle vfx
        StartCoroutine(PlayMuzzleVFX());




        //Set Bullet Stats
        IAmmo bulletScript = bullet.GetComponent<IAmmo>();

        if (bulletScript != null)
        {
            bulletScript.Init(GunStats.AmmoStats);
            bulletScript.Fire();
        }

        // Recoil is a backward push of RecoilForce / 10 and an upward push of RecoilForce, both
        // applied at the muzzle, so the off-centre force also turns the gun. RecoilForce 20 gives
        // 2 back and 20 up.
        grabbable.body.AddForceAtPosition(-firePoint.forward * (GunStats.RecoilForce / 10), firePoint.position);
        grabbable.body.AddForceAtPosition(firePoint.up * (GunStats.RecoilForce), firePoint.position);
    }

    IEnumerator PlayMuzzleVFX()
    {
        GameObject muzzle = ObjectPooler.Instance.GetPoolObject(GunStats.GunInfo.FireVFXKey);
        muzzle.transform.position = firePoint.position;
        muzzle.transform.rotation = firePoint.rotation;
        // Parented to firePoint so the flash moves with the gun; it goes back to its pool after 2
        // s.
        muzzle.transform.parent = firePoint;
        yield return new WaitForSeconds(2);

        //Return Muzzle VFX
        ObjectPooler.Instance.ReturnPoolObject(GunStats.GunInfo.FireVFXKey, muzzle);
    }

    public override void Reload()
    {
        base.Reload();

        GunStats.CurrentAmmo = GunStats.MaxAmmo;
        ammoCount.text = GunStats.CurrentAmmo.ToString();
    }

    IEnumerator ReloadCharge()
    {
        isReloading = true;

        //If its empty wait before starting to reload
        if (GunStats.CurrentAmmo == 0)
        {
            yield return new WaitForSeconds(GunStats.DelayWhenEmpty);
        }

        while (GunStats.CurrentAmmo < GunStats.MaxAmmo)
        {
            //Divide the time it takes to charge by amount of maxammo
            yield return new WaitForSeconds(GunStats.TotalChargeTime / GunStats.MaxAmmo);
            GunStats.CurrentAmmo++;
            ammoCount.text = GunStats.CurrentAmmo.ToString();
        }

        isReloading = false;
        delay = GunStats.DelayBeforeChargeReload;
        reloadDelayReached = false;
    }

    #region PickUp

    public void FirstGrab()
    {
        //Enable physics and stop rotating
        once = true;
        rb.constraints = RigidbodyConstraints.None;
        rotate = false;

        //Disable other gun models (uzi to gun)
        if (otherLinkedItems.Length == 0) return;
        foreach (GameObject item in otherLinkedItems)
        {
            item.SetActive(false);
        }
    }

    public void ResetPickUp()
    {
        // Clearing both flags lets the next Update freeze and spin the gun again if rotation is
        // on, and the linked models come back.
        notPickedUpOnce = false;
        once = false;

        //Enable other gun models (uzi to gun)
        if (otherLinkedItems.Length == 0) return;
        foreach (GameObject item in otherLinkedItems)
        {
            item.SetActive(true);
        }
    }

    #endregion

}
