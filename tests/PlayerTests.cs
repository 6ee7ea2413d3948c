/*
 * Exercises the player rig, menus, jump link, teleporters, fade screen, scene transitions and
 * capsule through the test host: input is set with SetButton and SetAxis, time advances with Step
 * and Run, and results are read from transforms, animator bools, material colour and the active
 * scene. Each helper builds its objects, fills private fields by name with Add or With, mostly
 * while the root is inactive, and activates it afterwards. F is one frame at 60 per second.
 */
using System.Collections.Generic;
using System.Linq;
using Autohand;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;
using static OVRInput;
using static StandIn.Host;

public class PlayerTests : SceneTest
{
    const float F = 1 / 60f;
    CharacterMovement body;
    OVRCameraRig rig;
    GameObject map, left, main, options;
    PauseMenu menu;
    Image image;
    TextMeshProUGUI text;

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static Quaternion Q(float x, float y, float z) => Quaternion.Euler(x, y, z);
    static void Yaw(float expected, Component c) => Equal(expected, c.transform.eulerAngles.y, 0.01f);
    static void Near(Vector3 expected, Vector3 actual) => True((expected - actual).magnitude < 1e-4f);
    /// <summary>
    /// A scene loaded by name reads -1 here.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static T New<T>() where T : Component => new GameObject().AddComponent<T>();
    /// <summary>
    /// Calls OnTriggerEnter directly, whether or not the colliders overlap.
    /// </summary>
    static void Enter(Component c, Collider other) => c.gameObject.SendMessage("OnTriggerEnter", other);

    static T Put<T>(T c, Vector3 at, Quaternion turn) where T : Component
    {
        c.transform.position = at;
        c.transform.rotation = turn;
        return c;
    }

    static Transform At(Vector3 at, Quaternion turn) => Put(new GameObject().transform, at, turn);

    // A rig (its own tracking space) turned by yaw, with the centre eye and body under it.
    void Body(float yaw = 0, params object[] fields)
    {
        OVRManager.profile.eyeHeight = 1.7f;
        OVRManager.profile.eyeDepth = 0.1f;
        GameObject r = Inactive("Rig"), b = new GameObject();
        Transform eye = new GameObject().transform;
        // The right side runs first, so the body is attached to the rig and then the eye.
        eye.parent = b.transform.parent = r.transform;
        // Turned after attaching, so the eye and body turn with the rig.
        r.transform.rotation = Q(0, yaw, 0);
        rig = Add<OVRCameraRig>(r, "trackingSpace", r.transform, "centerEyeAnchor", eye);
        b.AddComponent<Rigidbody>();
        b.AddComponent<CapsuleCollider>();
        // The mask 1 << 8 matches layer 8, the layer Ground uses.
        body = With(Add<CharacterMovement>(b, "playerCentralEyeCam", eye, "groundLayerMask", 1 << 8), fields);
        r.SetActive(true);
    }

    /// <summary>
    /// The first frame takes up the new stick value; only the second frame's movement is returned.
    /// </summary>
    Vector3 Walk(float x, float y)
    {
        SetAxis(Axis2D.PrimaryThumbstick, new Vector2(x, y));
        Step(F);
        Vector3 from = body.transform.position;
        Step(F);
        return body.transform.position - from;
    }

    // Ground on layer 8, 0.5 under the body at eye level.
    static GameObject Ground()
    {
        GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
        ground.layer = 8;
        ground.transform.localScale = V(20, 1, 20);
        ground.transform.position = V(0, -0.3f, 0);
        return ground;
    }

    void RigAt(float y) => Near(V(0, y, 0.1f), rig.transform.localPosition);

    [Fact]
    public void BodyFollowsTheRigAndWalksOnGround()
    {
        Body();
        GameObject ground = Ground();
        rig.centerEyeAnchor.rotation = Q(20, 90, 0);
        // With no OVRManager yet, the rig stays at its origin.
        Run(2 * F);
        RigAt(0);

        var manager = New<OVRManager>();
        Run(2 * F);
        RigAt(0.7f);
        // The body takes the eye's yaw of 90 but not its pitch of 20.
        Yaw(90, body);

        // Full stick moves 0.01 / 1.3 × 800 / 60 ≈ 0.1026 per frame.
        float full = 0.01f / 1.3f * 800 / 60;
        // Facing +x: forward is full speed, backward half, and right, which is -z, also half.
        Near(V(full, 0, 0), Walk(0, 1));
        Near(V(-full / 2, 0, 0), Walk(0, -1));
        Near(V(0, 0, -full / 2), Walk(1, 0));
        var rb = body.GetComponent<Rigidbody>();
        // On ground tilted 20 degrees the body turns gravity off while standing and back on when
        // walking.
        ground.transform.rotation = Q(20, 0, 0);
        Walk(0, 0);
        False(rb.useGravity);
        Walk(0, 1);
        True(rb.useGravity);
        ground.SetActive(false);
        // With the ground hidden, the stick moves nothing.
        Near(Vector3.zero, Walk(0, 1));

        // Floor-level tracking lowers the rig to -1.
        manager.trackingOriginType = OVRManager.TrackingOrigin.FloorLevel;
        Step(F);
        RigAt(-1);
    }

    /// <summary>
    /// Two frames held, then one frame released so the release is seen.
    /// </summary>
    static void Hold(System.Action<bool> set)
    {
        set(true);
        Run(2 * F);
        set(false);
        Step(F);
    }

    void Turn(Button button, float yaw)
    {
        Hold(held => SetButton(button, held));
        Yaw(yaw, body);
    }

    [Fact]
    public void ButtonsAndStickTurnAndRecentreRestoresYaw()
    {
        Body(10, "HmdRotatesY", false);
        New<OVRManager>();
        Step(F);
        // Each snap is 45 degrees: 10 - 45 wraps to 325, and the opposite button brings it back to
        // 10.
        Turn(Button.PrimaryShoulder, 325);
        Turn(Button.SecondaryShoulder, 10);
        Turn(Button.SecondaryThumbstickLeft, 325);
        Turn(Button.SecondaryThumbstickRight, 10);

        // Without snapping, the thumbstick button no longer turns, and full stick for one second
        // adds 90.
        body.SnapRotation = false;
        Turn(Button.SecondaryThumbstickRight, 10);
        SetAxis(Axis2D.SecondaryThumbstick, new Vector2(1, 0));
        Run(1);
        Yaw(100, body);

        body.HmdRotatesY = true;
        // Recentring keeps the yaw while HmdRotatesY is on and returns it to the rig's 10 when it
        // is off.
        OVRManager.display.RecenterPose();
        Yaw(100, body);
        body.HmdRotatesY = false;
        OVRManager.display.RecenterPose();
        Yaw(10, body);
    }

    void Menus()
    {
        // IsPaused is static, so each test resets it.
        PauseMenu.IsPaused = false;
        Transform head = At(V(3, 1.6f, 4), Q(10, 90, 0));
        map = Inactive("Map");
        Put(Add<MiniMap>(map, "followpoint", head), V(0, 5, 0), Q(30, 0, 0));
        var anchor = Put(With(New<PauseMenuAnchor>(), "followpoint", head), V(0, 1.2f, 0), Q(0, 0, 0));
        GameObject m = Inactive("Menu", anchor.transform);
        main = new GameObject();
        main.transform.parent = m.transform;
        main.transform.localPosition = V(0, 0.5f, 1);
        options = Inactive("Options", m.transform);
        menu = Add<PauseMenu>(m, "mainPanel", main, "optionsPanel", options);
        Add<PlayerController>(new GameObject(), "minimapObj", map, "pausemenuObj", m,
            "leftHandRayInteractor", left = new GameObject(), "rightHandRayInteractor", new GameObject());
    }

    static void Press(RawButton button) => Hold(held => SetButton(button, held));

    // 1 for each shown of: paused, menu, rays, map, options.
    string Shown => string.Concat(new[] { PauseMenu.IsPaused, menu.gameObject.activeSelf, left.activeSelf, map.activeSelf, options.activeSelf }.Select(on => on ? 1 : 0));

    void Panel(float x, float z, float yaw)
    {
        Near(V(x, 0.5f, z), main.transform.localPosition);
        Equal(yaw, main.transform.localEulerAngles.y, 0.01f);
    }

    [Fact]
    public void ButtonsToggleMapAndMenuWhosePanelsMove()
    {
        Menus();
        Press(RawButton.A);
        Equal("00010", Shown);
        // The map takes x and z and the yaw of 90 from the head at (3, 1.6, 4), but keeps its own
        // height 5 and pitch 30.
        Near(V(3, 5, 4), map.transform.position);
        Near(V(30, 90, 0), map.transform.eulerAngles);

        Press(RawButton.X);
        Press(RawButton.A);
        // After X and then A, the game is paused with the menu and rays shown and the map hidden.
        Equal("11100", Shown);
        // The menu anchor follows the head in the same way: the head's x and z, its own height
        // 1.2, and yaw 90 without the head's pitch of 10.
        Near(V(3, 1.2f, 4), menu.transform.parent.position);
        Near(V(0, 90, 0), menu.transform.parent.eulerAngles);
        Press(RawButton.X);
        Equal("00000", Shown);

        Press(RawButton.X);
        menu.OpenOptions();
        // Opening options moves the main panel aside to (-1.1, 0.5, 0.8) and turns it to 340;
        // closing restores (0, 0.5, 1) and 0.
        Panel(-1.1f, 0.8f, 340);
        True(options.activeSelf);
        menu.CloseOptions();
        Panel(0, 1, 0);
        False(options.activeSelf);
        menu.OpenOptions();
        // Resume with options open still hides everything, options included.
        menu.Resume();
        Step(F);
        Equal("00000", Shown);
        menu.Quit();
        // Quit reaches Application.Quit, seen through QuitCalled.
        True(Application.QuitCalled);
    }

    [Fact]
    public void JumpButtonJumpsOncePerPress()
    {
        var player = New<AutoHandPlayer>();
        Add<OVRJumpLink>(player.gameObject, "player", player, "controller", Controller.RTouch, "jumpButton", Button.One);
        var jumps = new List<float>();
        // 1 presses only the left controller, 2 only the right, and 0 neither.
        foreach (int held in new[] { 1, 2, 2, 0, 2 })
        {
            SetButton(Button.One, held == 1, Controller.LTouch);
            SetButton(Button.One, held == 2, Controller.RTouch);
            // Velocity is zeroed before each frame, so a jump shows as 5 in its own frame only.
            player.body.velocity = Vector3.zero;
            Step(F);
            jumps.Add(player.body.velocity.y);
        }
        // The left press is ignored, a held right button jumps only on its first frame, and a new
        // press jumps again.
        Equal(new float[] { 0, 5, 0, 0, 5 }, jumps);
    }

    [Fact]
    public void PortalTeleportsOnlyFromBehind()
    {
        Body();
        Transform player = body.transform;
        var col = body.GetComponent<CapsuleCollider>();
        Transform receiver = At(V(10, 0, 5), Q(90, 30, 0));
        var portal = Put(New<PortalTeleporter>(), Vector3.zero, Q(90, 0, 0));
        With(portal, "player", player, "receiver", receiver);

        player.position = V(1, 0, 2);
        // In front of the portal nothing happens, and a collider other than the player's is
        // ignored as well.
        Enter(portal, col);
        Near(V(1, 0, 2), player.position);
        player.position = V(1, 0, -2);
        Enter(portal, New<BoxCollider>());
        Near(V(1, 0, -2), player.position);

        // Turned by the receiver's signed yaw plus 180, added to the player's own.
        player.rotation = Q(0, 20, 0);
        Enter(portal, col);
        // The offset (1, 0, -2) from the portal is turned 210 degrees about y, x = 1·cos210 +
        // (-2)·sin210 = 0.134 and z = -1·sin210 + (-2)·cos210 = 2.232, and then added to the
        // receiver at (10, 0, 5).
        Near(V(10.134f, 0, 7.232f), player.position);
        Yaw(230, player);

        // Walked in with the stick held (the rig lifts the body to eye level): the contact comes
        // after the physics step, and the receiver's place stands.
        Ground();
        New<OVRManager>();
        player.position = V(1, 0, -2);
        SetAxis(Axis2D.PrimaryThumbstick, new Vector2(0, 1));
        Run(3 * F);
        Step(F, () => Enter(portal, col));
        Step(F);
        True(Vector3.Distance(V(10.134f, 0.7f, 7.232f), player.position) < 0.5f);
    }

    [Fact]
    public void PlaneAndRespawnerPlaceLayer14Player()
    {
        var player = New<AutoHandPlayer>();
        var hand = New<BoxCollider>();
        Transform a = At(V(5, 1, 5), Q(0, 45, 0));
        var plane = With(New<PortalPlaneTeleporter>(), "location", a);
        var shown = New<MeshRenderer>();
        Component respawner = With(shown.gameObject.AddComponent<Respawner>(), "respawnPoint", a);
        // One step lets the respawner hide its own renderer.
        Step(F);
        False(shown.enabled);

        foreach (Component trigger in new[] { plane, respawner })
        {
            Put(player, V(0, 0, 9), Q(0, 90, 0));
            // A collider on layer 13 is ignored; on layer 14 the player is moved to the point and
            // given its yaw of 45.
            hand.gameObject.layer = 13;
            Enter(trigger, hand);
            Near(V(0, 0, 9), player.transform.position);
            hand.gameObject.layer = 14;
            Enter(trigger, hand);
            Near(a.position, player.transform.position);
            Yaw(45, player);
        }
    }

    /// <summary>
    /// Loading images, text and slider are the parts that are shown while loading.
    /// </summary>
    FadeScreen Fade(bool onStart, float duration = 1)
    {
        var shown = New<MeshRenderer>();
        shown.material = new Material();
        image = New<Image>();
        text = New<TextMeshProUGUI>();
        return Add<FadeScreen>(shown.gameObject, "fadeOnStart", onStart, "fadeDuration", duration, "loadingScreenImages", new[] { image },
            "loadingScreenText", new[] { text }, "loadingbarSlider", New<Slider>());
    }

    static float Alpha(FadeScreen fade) => fade.GetComponent<Renderer>().material.GetColor("_BaseColor").a;

    /// <summary>
    /// Six samples, each taken after a 0.25 s step.
    /// </summary>
    static List<T> Record<T>(System.Func<T> read)
    {
        var seen = new List<T>();
        for (int i = 0; i < 6; i++)
        {
            Step(0.25f);
            seen.Add(read());
        }
        return seen;
    }

    [Fact]
    public void FadeScreenFadesInOnStartAndOut()
    {
        FadeScreen fade = Fade(true);
        // Alpha is still 1 at the first sample, then falls 0.25 per sample over the 1 s fade and
        // holds at 0.
        Equal(new[] { 1, 0.75f, 0.5f, 0.25f, 0, 0 }, Record(() => Alpha(fade)));
        // The loading image and text are hidden once the screen has faded in.
        False(image.enabled || text.enabled);

        fade.FadeOut();
        // FadeOut shows them at once, and alpha already rises by the first sample.
        True(image.enabled && text.enabled);
        Equal(new[] { 0.25f, 0.5f, 0.75f, 1, 1, 1 }, Record(() => Alpha(fade)));
    }

    /// <summary>
    /// Each manager gets its own 0.5 s fade screen that does not fade on start.
    /// </summary>
    SceneTransitionManager Transitions() => With(New<SceneTransitionManager>(), "fadeScreen", Fade(false, 0.5f));

    [Fact]
    public void ChangerAndGlassUseTheNewestManager()
    {
        Transitions();
        var second = Transitions();
        // The newest manager becomes Instance.
        Same(second, SceneTransitionManager.Instance);
        Step(0.25f);

        var changer = New<SceneChanger>();
        var hand = New<BoxCollider>();
        // The changer ignores a collider on layer 0 and starts once the collider is on layer 14.
        Enter(changer, hand);
        hand.gameObject.layer = 14;
        Enter(changer, hand);
        Step(0.25f);
        // Half way through the 0.5 s fade the scene is unchanged; when the fade ends scene 3 is
        // active and the newest manager's screen is fully opaque.
        Equal(0, Scene);
        Step(0.25f);
        Equal(3, Scene);
        Equal(1, Alpha(second.fadeScreen));

        var player = New<AutoHandPlayer>();
        new GameObject { tag = "MainCamera" }.AddComponent<Camera>();
        var glass = New<Rigidbody>();
        var checker = glass.gameObject.AddComponent<VRGlassChecker>();
        glass.transform.position = V(0, 0, 1.5f);
        // At 1.5 from the main camera at the origin the glass does nothing; at 0.5 it freezes and
        // stops the player's movement.
        checker.CheckForPlayer();
        Equal("None True", $"{glass.constraints} {player.useMovement}");
        glass.transform.position = V(0, 0, 0.5f);
        checker.CheckForPlayer();
        Equal("FreezeAll False", $"{glass.constraints} {player.useMovement}");
        // Within 2 s of the glass catching the player, scene 2 is active.
        Run(2, 0.25f);
        Equal(2, Scene);
    }

    [Fact]
    public void TriggerLoadsAsynchronouslyOnce()
    {
        // Scene 1 comes first, so the later change to 0 shows.
        SceneManager.LoadScene(1);
        var manager = Transitions();
        var trigger = With(New<SceneTrigger>(), "transitionManager", manager);
        var player = New<AutoHandPlayer>();
        var col = player.gameObject.AddComponent<CapsuleCollider>();
        Step(0.25f);
        // A collider other than the player's leaves movement on.
        Enter(trigger, New<BoxCollider>());
        True(player.useMovement);

        Enter(trigger, col);
        // Two samples cover the fade, then the slider follows the load's progress, which rises 0.3
        // per step to 0.9 here; movement returns at 0.9 and scene 0 is active one sample later.
        Equal(new[] { "0 False 1", "0 False 1", "0.3 False 1", "0.6 False 1", "0.9 True 1", "0.9 True 0" },
            Record(() => $"{manager.fadeScreen.loadingbarSlider.value} {player.useMovement} {Scene}"));
        Equal(1, Alpha(manager.fadeScreen));

        // A second entry after the load does not stop the player again.
        Enter(trigger, col);
        True(player.useMovement);
    }

    // A capsule with its trigger box (child 0), inside trigger (child 1) and panel.
    SimulationCapsule Capsule(out Animator panel)
    {
        GameObject go = Inactive("Capsule");
        go.AddComponent<Animator>();
        var capsule = Add<SimulationCapsule>(go, "openCapsule", true);
        Add<PlayerTriggerBox>(new GameObject(), "capsule", capsule).transform.parent = go.transform;
        // Inside is created inactive, filled and then activated on its own; the panel animator
        // sits on a separate object.
        Add<InsideCapsule>(Inactive("Inside", go.transform), "panelAnimator", panel = New<Animator>()).gameObject.SetActive(true);
        go.SetActive(true);
        return capsule;
    }

    /// <summary>
    /// Lists which of Open, Close, Inside and Fade are set on the component's animator.
    /// </summary>
    static string Anim(Component c) => string.Join(" ", new[] { "Open", "Close", "Inside", "Fade" }.Where(c.GetComponent<Animator>().GetBool));

    [Fact]
    public void CapsuleOpensClosesAndLoadsTheHub()
    {
        SimulationCapsule a = Capsule(out _), b = Capsule(out Animator panel);
        Transform box = a.transform.GetChild(0);
        Body();
        var col = body.GetComponent<CapsuleCollider>();
        Step(F);

        // With openCapsule off, entering and leaving the box sets nothing.
        Set(a, "openCapsule", false);
        Enter(box, col);
        box.gameObject.SendMessage("OnTriggerExit", col);
        Equal("", Anim(a));
        Set(a, "openCapsule", true);
        Enter(box, col);
        Equal("Open", Anim(a));
        box.gameObject.SendMessage("OnTriggerExit", col);
        // Leaving adds Close while Open stays set.
        Equal("Open Close", Anim(a));

        // A collider other than the player's inside capsule b does nothing.
        Enter(b.transform.GetChild(1), New<BoxCollider>());
        Equal("", Anim(panel));
        // The player's collider disables movement, sets Close and Inside on the capsule and Fade
        // on the panel.
        Enter(b.transform.GetChild(1), col);
        False(body.enabled);
        Equal("Close Inside", Anim(b));
        Equal("Fade", Anim(panel));
        // The hub is loaded by name between 1.4 and 1.6 s.
        Run(1.4f);
        Equal("", SceneManager.GetActiveScene().name);
        Run(0.2f);
        Equal("HubScaled", SceneManager.GetActiveScene().name);
    }
}
