/*
 * Drives a hand-grab pistol. The grab interaction calls BeginUse, then ComputeUseStrength with the
 * raw trigger value, then EndUse. ComputeUseStrength smooths that value, turns the trigger model
 * and fires once per squeeze, with separate fire and release thresholds. Each shot raycasts from
 * firePoint and shows a pooled line for half a second. Ammo comes back through Reload or, in
 * charge mode, through a coroutine that Update starts after a quiet period and that a shot can
 * cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Interaction.HandGrab;
using TMPro;

public class GunShot : MonoBehaviour, IHandGrabUseDelegate
{
    #region Input

    [Header("Input")]

    [SerializeField]
    private Transform _trigger;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float _releaseThresold = 0.3f;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float _fireThresold = 0.9f;

    [SerializeField]
    private float _triggerSpeed = 3f;

    [SerializeField]
    private AnimationCurve _triggerRotationCurve;

    [SerializeField]
    private SnapAxis _axis = SnapAxis.X;

    [SerializeField]
    private AnimationCurve _strengthCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    #endregion

    #region Output

    [Header("Output")]

    [SerializeField]
    private float _sprayStrength = 1.5f;

    [SerializeField]
    private float _sprayRandomness = 6f;

    [SerializeField]
    [Tooltip("The max distance of the spray, controls the raycast and shader")]
    private float _maxDistance = 100f;

    #endregion

    [SerializeField] private GameObject bulletPrefab;
    private GameObject _line;
    /// <summary>
    /// Holds the lines still on screen; each is removed after the same delay, so they leave in the
    /// order they came in.
    /// </summary>
    private Queue<GameObject> _lines = new Queue<GameObject>();
    [SerializeField] private Transform firePoint;

    [SerializeField] private TextMeshProUGUI ammoCount;
    [SerializeField] private int maxAmmo;
    private int currentAmmo;

    [SerializeField] private bool reloadByCharge;
    [SerializeField] private float totalChargeTime;
    /// <summary>
    /// Seconds without a shot before charge reloading starts. A copy counts down in Update; Shoot
    /// and the end of a recharge put it back to this value.
    /// </summary>
    [SerializeField] private float delayBetweenLastShotAndReload;
    [SerializeField] private float delayWhenEmpty;
    [SerializeField] private bool shootWhileReloading;

    private float delay;

    private bool isReloading;

    private bool isUsing;

    /// <summary>
    /// Set once a charge reload has been started, so Update starts only one per countdown. It is
    /// cleared when the reload finishes or a shot cancels it.
    /// </summary>
    private bool reloadDelayReached;

    /// <summary>
    /// Latches after a shot until the trigger falls to the release threshold, so holding the
    /// trigger down fires once.
    /// </summary>
    private bool _wasFired;

    private float _dampedUseStrength;

    private float _lastUseTime;

    public bool ReloadByCharge { get => reloadByCharge;}

    //Initialize
    private void Start()
    {
        //Set current ammo
        currentAmmo = maxAmmo;
        ammoCount.text = currentAmmo.ToString();
        delay = delayBetweenLastShotAndReload;
    }

    private void Update()
    {
        //Start delay timer before starting to charge ammo
        if (!isUsing && !isReloading && currentAmmo < maxAmmo && reloadByCharge)
        {
            // Counts down only while the gun is idle, not already charging, short of full and in
            // charge mode; holding the trigger pauses it.
            delay -= Time.deltaTime;
        }

        //Start recharge after delay reached
        if (delay <= 0 && !reloadDelayReached && reloadByCharge)
        {
            reloadDelayReached = true;
            // Started by name so that Shoot can stop it with StopCoroutine(string), which only
            // stops coroutines started by string.
            StartCoroutine("ReloadCharge");
        }
    }

    #region Input

    //---------------------
    // Begin Use 
    //---------------------
    public void BeginUse()
    {
        _dampedUseStrength = 0;
        _lastUseTime = Time.realtimeSinceStartup;
        isUsing = true;
    }

    //---------------------
    // End Use 
    //---------------------
    public void EndUse()
    {
        isUsing = false;
    }

    //---------------------
    // Compute Us Strength 
    //---------------------
    public float ComputeUseStrength(float strength)
    {
        float tempDelta = Time.realtimeSinceStartup - _lastUseTime;
        _lastUseTime = Time.realtimeSinceStartup;

        // update shared gun value
        if (strength > _dampedUseStrength)
        {
            // Pressing eases in: with _triggerSpeed 3 and a 0.011 s frame, t is 0.033, so going
            // from 0 toward 1 the value reaches 0.033 in that frame. Lerp clamps t at 1, so a long
            // gap jumps straight to the input. On release the value follows the input at once.
            _dampedUseStrength = Mathf.Lerp(_dampedUseStrength, strength, _triggerSpeed * tempDelta);
        }
        else
        {
            _dampedUseStrength = strength;
        }

        float smoothUse = _strengthCurve.Evaluate(_dampedUseStrength);
        UpdateTriggerProgress(smoothUse);

        return smoothUse;
    }

    //---------------------
    // Update Progress 
    //---------------------
    private void UpdateTriggerProgress(float progress)
    {
        // update trigger rotation
        UpdateTriggerRotation(progress);

        // update shoot
        if (progress >= _fireThresold && !_wasFired)
        {
            // Fires at 0.9 or above and re-arms only at 0.3 or below; values in between change
            // nothing.
            _wasFired = true;
            Shoot();
        }
        else if (progress <= _releaseThresold)
        {
            _wasFired = false;
        }
    }

    //---------------------
    // Update Trigger Rotation 
    //---------------------
    private void UpdateTriggerRotation(float progress)
    {
        float triggerRotation = _triggerRotationCurve.Evaluate(progress);

        Vector3 newAngles = _trigger.localEulerAngles;

        if ((_axis & SnapAxis.X) != 0)
        {
            newAngles.x = triggerRotation;
        }

        if ((_axis & SnapAxis.Y) != 0)
        {
            newAngles.y = triggerRotation;
        }

        if ((_axis & SnapAxis.Z) != 0)
        {
            newAngles.z = triggerRotation;
        }

        _trigger.localEulerAngles = newAngles;
    }

    #endregion




    private void Shoot()
    {
        //Reset delay timer
        delay = delayBetweenLastShotAndReload;

        print("Angle: " + Vector3.Angle(transform.eulerAngles, Vector3.up).ToString());

        //Check ammo
        if (currentAmmo == 0) return;

        //if we are reloading and we can shoot while reloading, stop reloading and shoot
        if (currentAmmo > 0 && isReloading)
        {
            if (!shootWhileReloading) return;

            StopCoroutine("ReloadCharge");
            isReloading = false;
            reloadDelayReached = false;
        }

        //Actual Shooting
        currentAmmo--;
        ammoCount.text = currentAmmo.ToString();


        //Start Reload Coroutine
        if (reloadByCharge && currentAmmo == 0)
        {
            StartCoroutine("ReloadCharge");
        }

        //Call VFX bullet
        if (bulletPrefab)
        {
            ObjectPooler.Instance.GetPoolObject("Bullet");
        }

        RaycastHit hit;
        bool isHit = Physics.Raycast(firePoint.position, firePoint.forward, out hit, _maxDistance);


        if (isHit)
        {
            print("Hit");
        }


        //Call bulletline vfx
        _line = ObjectPooler.Instance.GetPoolObject("BulletLine");


        //Set Positons
        _line.GetComponent<LineRenderer>().SetPositions(
            new Vector3[2] { firePoint.position,
                isHit ? hit.point
                : firePoint.position + firePoint.forward * _maxDistance});

        //Disable line after 0.5 seconds
        _lines.Enqueue(_line);
        Invoke("DisableBulletLine", 0.5f);
    }

    private void DisableBulletLine()
    {
        // Each Invoke returns the oldest shot's line.
        ObjectPooler.Instance.ReturnPoolObject("BulletLine", _lines.Dequeue());
    }

    public void Reload()
    {
        currentAmmo = maxAmmo;
        ammoCount.text = currentAmmo.ToString();
    }

    IEnumerator ReloadCharge()
    {
        isReloading = true;

        //If its empty wait before starting to reload
        if (currentAmmo == 0)
        {
            yield return new WaitForSeconds(delayWhenEmpty);
        }

        // Each round takes totalChargeTime / maxAmmo. For example, 3 s over 6 rounds is 0.5 s
        // each, so a gun holding 4 of 6 rounds is full 1 s later. From empty, delayWhenEmpty is
        // added first.
        while (currentAmmo < maxAmmo)
        {
            //Divide the time it takes to charge by amount of maxammo
            yield return new WaitForSeconds(totalChargeTime / maxAmmo);


            currentAmmo++;
            ammoCount.text = currentAmmo.ToString();
        }

        isReloading = false;
        delay = delayBetweenLastShotAndReload;
        reloadDelayReached = false;
    }
}
