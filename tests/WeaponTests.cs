/*
 * Exercises the pistol, the hand-grab gun, object pooling, the shooting challenge and its targets,
 * and a transform interpolator. Each object is built inactive, its fields are set, it is
 * activated, and the Host clock is stepped. Prefabs live as active children of an inactive Assets
 * holder, so pools can copy them without them acting in the world. Pooler stores its transform in
 * pools for PoolOf, and Pistol or HandGun store the fire point in fire, so those helpers run
 * before the lookups that rely on them. Collisions, trigger contacts and grip input are delivered
 * by SendMessage and direct calls.
 */
using System.Linq;
using Autohand;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

public class WeaponTests : SceneTest
{
    /// <summary>
    /// Sixty frames a second, for tests that step single frames.
    /// </summary>
    const float Dt = 1 / 60f;
    /// <summary>
    /// Inactive holder for prefabs, created afresh for each test by the constructor.
    /// </summary>
    readonly Transform assets;
    /// <summary>
    /// Set by Pooler (pools) and by Pistol or HandGun (fire), then read by PoolOf and the position
    /// checks.
    /// </summary>
    Transform pools, fire;

    public WeaponTests() => assets = Inactive("Assets").transform;

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    // Active under an inactive holder: out of the world, as an asset is.
    GameObject Prefab(string name) => Child(name, assets);

    /// <summary>
    /// Size is the count made up front; with Parenting on, as for Muzzle, a returned object goes
    /// back under its pool.
    /// </summary>
    static Pool P(string key, GameObject prefab, int size = 1, bool parenting = false) =>
        new Pool { Key = key, Prefab = prefab, Size = size, Parenting = parenting };

    static T Live<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = Add<T>(go, fields);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Each pool's PoolParent is the pooler's own transform, so the per-key holders named
    /// "&lt;key&gt;Pool" can be found beneath it.
    /// </summary>
    ObjectPooler Pooler(params Pool[] list)
    {
        var go = Inactive("Pooler");
        pools = go.transform;
        foreach (Pool p in list)
            p.PoolParent = pools;
        return Live<ObjectPooler>(go, "Pools", list.ToList());
    }

    /// <summary>
    /// Single throws unless exactly one transform bears the name "&lt;key&gt;Pool".
    /// </summary>
    Transform PoolOf(string key) => pools.GetComponentsInChildren<Transform>().Single(t => t.gameObject.name == key + "Pool");

    /// <summary>
    /// The failure message prints the actual vector.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < within, $"{actual}");

    /// <summary>
    /// The ammo display is the single TextMeshProUGUI that Text adds under the gun.
    /// </summary>
    static string Ammo(Component gun) => gun.GetComponentsInChildren<TextMeshProUGUI>()[0].text;

    static void Expect(Component gun, float seconds, string ammo)
    {
        Host.Run(seconds);
        Assert.Equal(ammo, Ammo(gun));
    }

    static TextMeshProUGUI Text(GameObject parent) => Child("Text", parent.transform).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// Shared gun scene. It holds an AudioManager with 0.1 s "Fire" and "Empty" clips (4410 samples
    /// at 44100 Hz), and a bullet prefab with a rigidbody, a 1 s trail and PistolAmmo. It also
    /// builds pools of two bullets, one muzzle flash and one impact.
    /// </summary>
    void World()
    {
        Live<AudioManager>(Inactive("Audio"), "sounds", new[] { "Fire", "Empty" }.Select(n =>
            Asset<SoundBase>("soundName", n, "audioClips", new[] { AudioClip.Create(n, 4410, 1, 44100, false) })).ToArray());
        var bullet = Prefab("Bullet");
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<TrailRenderer>().time = 1;
        bullet.AddComponent<PistolAmmo>();
        Pooler(P("Bullet", bullet, 2), P("Muzzle", Prefab("Muzzle"), 1, true), P("Impact", Prefab("Impact")));
    }

    /// <summary>
    /// Pistol settings: 3 rounds, a charge reload of 3 s after the given delay, and a 2 s wait once
    /// emptied. Bullets fly at 10 m/s up to 5 m and stop only on layer 8 (mask 1 &lt;&lt; 8).
    /// </summary>
    static GunBase Base(bool charge = false, bool whileReloading = false, float delay = 1) => Asset<GunBase>(
        "gunInfo", new GunInfo { FireVFXKey = "Muzzle", FireSoundName = "Fire", EmptySoundName = "Empty" },
        "maxAmmo", 3, "recoilForce", 20f, "chargeReload", charge, "shootWhileReloading", whileReloading,
        "totalChargeTime", 3f, "delayBeforeChargeReload", delay, "delayWhenEmpty", 2f,
        "ammo", Asset<AmmoBase>("ammoInfo", new AmmoInfo { PrefabKey = "Bullet", ImpactEffectKey = "Impact", ImpactEffectDuration = 0.5f },
            "speed", 10f, "maxRange", 5, "collideWith", 1 << 8));

    // Faces +x, its fire point half a metre ahead.
    PistolGun Pistol(GunBase gunBase, params object[] fields)
    {
        var go = Inactive("Pistol");
        fire = Child("FirePoint", go.transform).transform;
        fire.localPosition = new Vector3(0, 0, 0.5f);
        // Yaw 90° turns local +z to world +x, so the fire point at local (0, 0, 0.5) sits at world
        // (0.5, 0, 0) and bullets leave along +x.
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        Add<GunStats>(go, "gunBase", gunBase);
        Add<Grabbable>(go);
        // Caller fields come first; the fire point and ammo text are appended.
        var gun = Live<PistolGun>(go, fields.Concat(new object[] { "firePoint", fire, "ammoCount", Text(go) }).ToArray());
        // One frame lets the gun show its starting ammo.
        Host.Step(Dt);
        return gun;
    }

    [Fact]
    public void PistolFiresPooledBulletWithSoundFlashAndRecoil()
    {
        World();
        var gun = Pistol(Base(delay: 0));
        Assert.Equal("3", Ammo(gun));

        gun.Shoot();
        Assert.Equal("2", Ammo(gun));
        var source = gun.GetComponent<AudioSource>();
        // Shooting plays the Fire sound on an AudioSource on the gun itself.
        Assert.True(source.isPlaying && source.clip.name == "Fire");
        var bullet = PoolOf("Bullet").GetChild(0);
        // The first pooled bullet starts at the fire point, moving at speed 10 along +x.
        Near(fire.position, bullet.position);
        Near(new Vector3(10, 0, 0), bullet.GetComponent<Rigidbody>().velocity);
        // While showing, the muzzle flash sits under the fire point.
        var flash = fire.GetChild(0);
        Near(fire.position, flash.position);
        Host.Step(Dt);
        // Recoil acts on the gun's rigidbody: after one frame its velocity is (−2, 20, 0)·Dt.
        Near(new Vector3(-2, 20, 0) * Dt, gun.GetComponent<Rigidbody>().velocity);
        // With no charge reload the ammo stays at 2 after 2 s. The flash is hidden and back under
        // the Muzzle pool, which has Parenting on.
        Expect(gun, 2, "2");
        Assert.False(flash.gameObject.activeSelf);
        Assert.Equal(PoolOf("Muzzle"), flash.parent);

        // Two shots spend the last rounds; the third finds the gun empty and plays Empty. The
        // bullet pool still holds two objects.
        gun.Shoot();
        gun.Shoot();
        gun.Shoot();
        Assert.Equal("0", Ammo(gun));
        Assert.Equal("Empty", source.clip.name);
        Assert.Equal(2, PoolOf("Bullet").childCount);
        // Reload refills to maxAmmo at once.
        gun.Reload();
        Assert.Equal("3", Ammo(gun));
    }

    [Fact]
    public void PistolChargeReloadsAndShootWhileReloadingRules()
    {
        World();
        // The first gun has charge reload only; the second may also shoot while reloading. Both
        // use the 1 s delay.
        PistolGun refused = Pistol(Base(true)), stops = Pistol(Base(true, true));
        PistolGun[] both = { refused, stops };
        // Each gun shoots twice, leaving one round.
        foreach (PistolGun gun in both.Concat(both))
            gun.Shoot();
        // Charge trace: nothing happens during the 1 s delay, then one round comes per second (3 s
        // for 3 rounds), giving "1" at 1.5 s and "2" at 2.5 s.
        Expect(refused, 1.5f, "1");
        Expect(refused, 1, "2");
        // The first gun refuses this shot, stays at 2 and reaches 3 a second later. The second
        // fires, drops to 1 and stays there, so its charge stopped.
        foreach (PistolGun gun in both)
            gun.Shoot();
        Assert.Equal(new[] { "2", "1" }, both.Select(Ammo));
        Host.Run(1);
        Assert.Equal(new[] { "3", "1" }, both.Select(Ammo));

        // Once emptied, the gun waits delayWhenEmpty (2 s) instead of the 1 s delay: it still
        // reads "0" at 2.5 s and "1" by 3.5 s.
        for (int i = 0; i < 3; i++)
            refused.Shoot();
        Expect(refused, 2.5f, "0");
        Expect(refused, 1, "1");
    }

    [Fact]
    public void PickupSpinsFrozenUntilFirstGrab()
    {
        var uzi = new GameObject("Uzi");
        // Spins about +y at 90° a second; uzi is the linked object.
        var gun = Pistol(Base(), "useItemRotation", true, "rotationDirection", Vector3.up, "rotationSpeed", 90, "otherLinkedItems", new[] { uzi });
        // The downward velocity shows whether the gun is held in place before the first grab.
        gun.GetComponent<Rigidbody>().velocity = Vector3.down;
        // With the frame taken in Pistol this makes 1 s: position unchanged, and a 90° turn from
        // facing +x to facing −z.
        Host.Run(1 - Dt);
        Near(Vector3.zero, gun.transform.position);
        Near(Vector3.back, gun.transform.forward);

        // After the first grab the spin stops and the body moves: at 1 m/s downward it ends about
        // 1 m lower, keeping its facing.
        gun.FirstGrab();
        Host.Run(1);
        Near(Vector3.down, gun.transform.position, 0.05f);
        Near(Vector3.back, gun.transform.forward);
        // The first grab hides linked objects, and ResetPickUp shows them again.
        Assert.False(uzi.activeSelf);
        gun.ResetPickUp();
        Assert.True(uzi.activeSelf);
    }

    [Fact]
    public void BulletFliesToRangeOrStopsOnCollideWith()
    {
        World();
        var gun = Pistol(Base());
        gun.Shoot();
        var bullet = PoolOf("Bullet").GetChild(0);
        Vector3 from = bullet.position;
        // At 10 m/s, 0.25 s covers 2.5 m along +x.
        Host.Run(0.25f);
        Near(from + new Vector3(2.5f, 0, 0), bullet.position);
        // Unhindered it would be 7.5 m away by 0.75 s, but it stops between 5 and 5.4 m, just past
        // maxRange, and stays active.
        Host.Run(0.5f);
        Assert.InRange(Vector3.Distance(from, bullet.position), 5, 5.4f);
        Assert.True(bullet.gameObject.activeSelf);
        // Hit while waiting for its trail, and hit twice below: each bullet goes back once.
        bullet.gameObject.SendMessage("OnCollisionEnter", At(8));
        Host.Run(1.25f);
        Assert.False(bullet.gameObject.activeSelf);

        gun.Shoot();
        var hit = PoolOf("Bullet").GetChild(1).gameObject;
        // A shorter trail, so the wait before return is 0.25 s.
        hit.GetComponent<TrailRenderer>().time = 0.25f;
        // The impact is placed at the first contact's point and faces along its normal.
        Collision At(int layer) => new Collision(new GameObject { layer = layer }, new ContactPoint(Vector3.up, Vector3.left), new ContactPoint(from, Vector3.up));
        // Layer 9 is outside collideWith and leaves the bullet flying.
        hit.SendMessage("OnCollisionEnter", At(9));
        Near(new Vector3(10, 0, 0), hit.GetComponent<Rigidbody>().velocity);
        // Layer 8 stops it; the repeated hit must not return it a second time.
        hit.SendMessage("OnCollisionEnter", At(8));
        hit.SendMessage("OnCollisionEnter", At(8));
        Near(Vector3.zero, hit.GetComponent<Rigidbody>().velocity);
        var impact = PoolOf("Impact").GetChild(0);
        Near(Vector3.up, impact.position);
        Near(Vector3.left, impact.forward);
        // At 0.375 s, past the 0.25 s trail, the bullet is back; the impact lasts its 0.5 s and is
        // gone by 0.625 s.
        Host.Run(0.375f);
        Assert.False(hit.activeSelf);
        Assert.True(impact.gameObject.activeSelf);
        Host.Run(0.25f);
        Assert.False(impact.gameObject.activeSelf);
        // Still exactly two bullets in the dictionary, so neither was added twice.
        Assert.Equal(2, ObjectPooler.Instance.PoolObjectDictionary["Bullet"].Count);
    }

    [Fact]
    public void PoolHandsOutCopiesGrowsAndTakesThemBack()
    {
        var spark = Prefab("Spark");
        Child("Glow", spark.transform);
        var pooler = Pooler(P("Spark", spark, 2));
        // One frame creates the two copies, both inactive.
        Host.Step(Dt);
        var sparks = PoolOf("Spark");
        Assert.Equal(2, sparks.childCount);
        Assert.False(sparks.GetChild(1).gameObject.activeSelf);

        var a = pooler.GetPoolObject("Spark");
        pooler.GetPoolObject("Spark");
        // A third request with both copies out grows the pool to three, all active; the first
        // request got child 0.
        Assert.True(a.activeSelf && pooler.GetPoolObject("Spark").activeSelf);
        Assert.Same(sparks.GetChild(0).gameObject, a);
        Assert.Equal(3, sparks.childCount);

        // Detach the copy and disable one of its children to see what returning restores.
        a.transform.parent = null;
        a.transform.GetChild(0).gameObject.SetActive(false);
        // Returning deactivates the object and re-enables its children. With Parenting off it
        // stays unparented, and it is the next one handed out.
        pooler.ReturnPoolObject("Spark", a);
        Assert.False(a.activeSelf);
        Assert.Null(a.transform.parent);
        Assert.True(a.transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(a, pooler.GetPoolObject("Spark"));
    }

    // At the origin facing +z, its fire point a metre up.
    GunShot HandGun(bool charge)
    {
        var go = Inactive("HandGun");
        var trigger = Child("Trigger", go.transform).transform;
        // The pull curve drives only the X and Z axes, so this 10° yaw survives.
        trigger.localEulerAngles = new Vector3(0, 10, 0);
        fire = Child("FirePoint", go.transform).transform;
        fire.localPosition = Vector3.up;
        // This capsule is the collider Reload hands to the ReloadTrigger.
        Child("Grip", go.transform).AddComponent<CapsuleCollider>();
        // A charge gun waits 1 s after its last shot. Pull strength maps through a curve from 0 to
        // 30°.
        var gun = Live<GunShot>(go, "_trigger", trigger, "firePoint", fire, "ammoCount", Text(go), "maxAmmo", 3,
            "reloadByCharge", charge, "delayBetweenLastShotAndReload", charge ? 1 : 0, "totalChargeTime", 3f, "delayWhenEmpty", 2f, "_triggerSpeed", 1000f,
            "_axis", SnapAxis.X | SnapAxis.Z,
            "_triggerRotationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 30)));
        var line = Prefab("Line");
        line.AddComponent<LineRenderer>();
        // A one-line pool for shot traces.
        Pooler(P("BulletLine", line));
        Host.Step(Dt);
        return gun;
    }

    // The hand-grab interactor's calls, one frame each.
    static void Pull(GunShot gun, params float[] strengths)
    {
        gun.BeginUse();
        foreach (float s in strengths)
        {
            Host.Step(Dt);
            gun.ComputeUseStrength(s);
        }
        gun.EndUse();
    }

    /// <summary>
    /// Touches a ReloadTrigger with the gun's grip collider, by message.
    /// </summary>
    static void Reload(GunShot gun) =>
        new GameObject().AddComponent<ReloadTrigger>().gameObject.SendMessage("OnTriggerEnter", gun.GetComponentsInChildren<CapsuleCollider>()[0]);

    [Fact]
    public void HandGrabGunFiresOncePerPullAndReloadTriggerRefills()
    {
        var wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // A unit cube centred 10 m ahead at muzzle height, so its near face is at z = 9.5.
        wall.transform.position = new Vector3(0, 1, 10);
        var gun = HandGun(false);

        Pull(gun, 0.5f);
        // Half strength maps to 15° on X and Z while the 10° yaw stays; a half pull fires nothing.
        Near(new Vector3(15, 10, 15), gun.transform.GetChild(0).localEulerAngles, 0.01f);
        Assert.Equal("3", Ammo(gun));
        // One shot per pull: dropping to 0.5 between full presses does not rearm, while dropping
        // to 0 does, as below.
        Pull(gun, 1, 1, 0.5f, 1);
        Assert.Equal("2", Ammo(gun));
        var line = PoolOf("BulletLine").GetChild(0).GetComponent<LineRenderer>();
        // The trace runs from the fire point (0, 1, 0) to the wall face at z = 9.5.
        Near(Vector3.up, line.GetPosition(0));
        Near(new Vector3(0, 1, 9.5f), line.GetPosition(1));
        Host.Run(1.5f);
        Assert.False(line.gameObject.activeSelf);

        // Two shots 2 frames apart: each line goes back 0.5 s after its own shot.
        wall.SetActive(false);
        Pull(gun, 0.3f, 1, 0, 1);
        Assert.Equal("0", Ammo(gun));
        // With nothing hit, the line reaches 100 m.
        Near(new Vector3(0, 1, 100), line.GetPosition(1));
        Host.Run(0.6f);
        Assert.False(line.gameObject.activeSelf);
        // The reload trigger refills a non-charge gun at once.
        Reload(gun);
        Assert.Equal("3", Ammo(gun));
    }

    [Fact]
    public void HandGrabGunChargeReloads()
    {
        var gun = HandGun(true);
        // Three full pulls separated by releases empty the gun. The reload trigger starts a
        // charge: a 2 s wait when empty, then one round a second, giving "0" at 2.5 s, "1" at 3.5
        // s and "3" at 5.5 s.
        Pull(gun, 1, 0, 1, 0, 1);
        Reload(gun);
        Expect(gun, 2.5f, "0");
        Expect(gun, 1, "1");
        Expect(gun, 2, "3");

        // After one shot comes the 1 s post-shot delay, then 1 s for the round: still "2" at 1.5 s
        // and "3" at 2.5 s.
        Pull(gun, 0, 1);
        Expect(gun, 1.5f, "2");
        Expect(gun, 1, "3");
    }

    ShootingChallenge Challenge()
    {
        var go = Inactive("Challenge");
        // A 70 s timer; Texts reads score, timer and high score in that order.
        return Live<ShootingChallenge>(go, "startTimer", 70f, "scoreText", Text(go), "timerText", Text(go), "highscoreText", Text(go));
    }

    [Fact]
    public void ChallengeScoresFallingTargetsUntilTimeRunsOut()
    {
        var challenge = Challenge();
        var target = Inactive("Target", challenge.transform);
        var box = Child("Box", target.transform);
        box.AddComponent<BoxCollider>();
        box.AddComponent<ShootingTargetCollision>();
        // Falls up to 90°, scores 5 per hit and resets after a 1 s cooldown.
        Live<ShootingTarget>(target, "maxDownRotation", 90f, "rotationSpeed", 10, "resetCooldown", 1f, "scorePerHit", 5);
        // Only shot carries PistolAmmo.
        Collider shot = new GameObject().AddComponent<BoxCollider>(), stone = new GameObject().AddComponent<BoxCollider>();
        shot.gameObject.AddComponent<PistolAmmo>();
        string[] Texts() => challenge.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
        float Hit(Collider c)
        {
            box.SendMessage("OnTriggerEnter", c);
            Host.Run(0.5f);
            return target.transform.localEulerAngles.z;
        }

        Host.Step(Dt);
        // Before StartChallenge every text reads "-", and a bullet does not knock the target down.
        Assert.Equal(new[] { "-", "-", "-" }, Texts());
        Assert.Equal(0, Hit(shot));
        challenge.StartChallenge();
        Host.Step(Dt);
        // 70 s is shown as "01 : 10".
        Assert.Equal(new[] { "0", "01 : 10", "-" }, Texts());
        // Only a PistolAmmo collider knocks the target down. A second hit while down scores
        // nothing, leaving 5.
        Assert.Equal(0, Hit(stone));
        Assert.Equal(90, Hit(shot), 3);
        Assert.Equal(90, Hit(shot), 3);
        Assert.Equal("5", Texts()[0]);
        // After the 1 s cooldown it is upright again.
        Host.Run(1.5f);
        Assert.Equal(0, target.transform.localEulerAngles.z);
        Hit(shot);
        // StartChallenge while a round runs keeps the score at 10.
        challenge.StartChallenge();
        Assert.Equal("10", Texts()[0]);

        // Running out the clock shows "Finished" and stores 10 as the high score. A new round
        // resets the score to 0 and keeps the high score.
        Host.Run(70, 0.5f);
        Assert.Equal(new[] { "10", "Finished", "10" }, Texts());
        challenge.StartChallenge();
        Host.Run(71, 0.5f);
        Assert.Equal(new[] { "0", "Finished", "10" }, Texts());
    }

    [Fact]
    public void InterpolatorEasesAndHoldsDuringChallenge()
    {
        var challenge = Challenge();
        var go = Inactive("Mover", challenge.transform);
        Transform a = new GameObject().transform, b = new GameObject().transform;
        b.position = new Vector3(10, 0, 0);
        // The expected x values fit 10·(1 − cos(π·t))/2. For example t = 0.25 gives 10·(1 −
        // 0.7071)/2 ≈ 1.464, t = 1 gives 10, and t = 1.25 gives 8.536 on the way back; the offset
        // lifts y to 1.
        Live<TransformInterpolator>(go, "useMovement", true, "startPos", a, "endPos", b, "movementSpeed", Mathf.PI, "offset", Vector3.up, "forShooting", true);
        Vector3 After(float seconds)
        {
            Host.Run(seconds);
            return go.transform.position;
        }

        Near(new Vector3(1.464f, 1, 0), After(0.25f));
        Near(new Vector3(10, 1, 0), After(0.75f));
        Near(new Vector3(8.536f, 1, 0), After(0.25f));
        // While a challenge runs, a forShooting mover holds its place.
        challenge.StartChallenge();
        Near(new Vector3(8.536f, 1, 0), After(1));
    }
}
