/*
 * Checks the puzzle and prop scripts one by one: each test builds a small hierarchy, fills private
 * fields by name with Add or With while its root is inactive, activates it, and then drives public
 * methods, trigger messages sent with SendMessage, or time through Host.Step and Host.Run. Results
 * are read from positions, rotations, animator bools, renderer values, recorded gizmo lines and
 * the copies that Stamp reports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autohand;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class PuzzleTests : SceneTest
{
    // Put on the stamp prefab: each copy made of it reports itself.
    sealed class Stamp : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives a test; the stamp test clears it first.
        /// </summary>
        internal static readonly List<Transform> Made = new List<Transform>();

        void Awake() => Made.Add(transform);
    }

    /// <summary>
    /// A box collider on a new object of the given layer.
    /// </summary>
    static Collider On(int layer) => new GameObject("Other") { layer = layer }.AddComponent<BoxCollider>();

    static GameObject Child(string name, Transform parent, Vector3 position)
    {
        var go = new GameObject(name);
        // The parent is set first, so the position given is a world position.
        go.transform.parent = parent;
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void ButtonWallsFlipAndLowerTheirColourAtTheirSpeedAndStopAtTheEnds()
    {
        GameObject root = Inactive("Puzzle");
        Transform red = Child("Red", root.transform, Vector3.zero).transform;
        Transform blue = Child("Blue", root.transform, Vector3.zero).transform;
        // Every wall starts at height 10 and moves between 0 and 10 at 20 per second.
        BtnPuzzleWall Wall(Transform parent) =>
            Add<BtnPuzzleWall>(Child("Wall", parent, new Vector3(1, 10, 2)), "minYValue", 0f, "maxYValue", 10f, "wallMovementSpeed", 20f);
        Transform r1 = Wall(red).transform, r2 = Wall(red).transform, b1 = Wall(blue).transform;
        Transform off = Wall(red).transform;
        off.gameObject.SetActive(false);
        BtnPuzzleController c = Add<BtnPuzzleController>(root, "btnColorPairs", new[]
        {
            With(new BtnColorPair(), "btnColorParent", red, "btnColor", 1),
            With(new BtnColorPair(), "btnColorParent", blue, "btnColor", 2),
        });
        root.SetActive(true);
        off.gameObject.SetActive(true);

        c.ChangeColorState(1);
        // 10 - 20 × 0.25 = 5: the red walls lower while the blue one stays.
        Host.Run(0.25f);
        Assert.Equal(5, r1.position.y, 3);
        Assert.Equal(new Vector3(1, 5, 2), r2.position);
        Assert.Equal(10f, b1.position.y);
        Assert.Equal(10f, off.position.y); // inactive at Awake: not mapped
        // Another 0.5 s would reach -5, but the wall stops at 0.
        Host.Run(0.5f);
        Assert.Equal(0f, r1.position.y);

        // Deactivating lowers a colour's walls: blue goes down, and red, which is already down,
        // stays.
        c.DeactivateColor(2);
        c.DeactivateColor(1);
        Host.Run(1);
        Assert.Equal(0f, b1.position.y);
        Assert.Equal(0f, r2.position.y);
        // A second change flips red back up to 10.
        c.ChangeColorState(1);
        Host.Run(1);
        Assert.Equal(10f, r1.position.y);
        Assert.Equal(0f, b1.position.y);

        // Colours missing from btnColorPairs throw KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => c.ChangeColorState(3));
        Assert.Throws<KeyNotFoundException>(() => c.DeactivateColor(0));
    }

    [Fact]
    public void RingDoorOpensOnlyWhenEveryRingIsNearZero()
    {
        Transform door = new GameObject("Door").transform;
        door.position = new Vector3(0, 5, 0);
        GameObject root = Inactive("Rings");
        // The root's 40 yaw puts the world yaws at 41.5 and 37, so being near zero must be read
        // from the local angles.
        root.transform.rotation = Quaternion.Euler(0, 40, 0);
        Transform a = Child("A", root.transform, Vector3.zero).transform, b = Child("B", root.transform, Vector3.zero).transform;
        Grabbable ga = a.gameObject.AddComponent<Grabbable>(), gb = b.gameObject.AddComponent<Grabbable>();
        a.localEulerAngles = new Vector3(0, 1.5f, 0);
        // 357 is 3 off zero, too far for b to count.
        b.localEulerAngles = new Vector3(0, 357, 0);
        DoorPuzzle puzzle = Add<DoorPuzzle>(root, "door", door, "yEndValue", 0f, "circles", new[] { a, b });
        root.SetActive(true);
        Host.Step(1 / 60f);

        puzzle.CheckCircles();
        Host.Run(3);
        Assert.True(ga.enabled && gb.enabled);
        // With one ring 3 off, the rings stay grabbable and the door stays at 5.
        Assert.Equal(5f, door.position.y);

        // 358.5 is 1.5 off zero, like a, so both rings now pass.
        b.localEulerAngles = new Vector3(0, 358.5f, 0);
        puzzle.CheckCircles();
        Host.Step(1 / 60f);
        // Passing locks both rings by disabling their Grabbables.
        Assert.False(ga.enabled || gb.enabled);
        // The door holds at 5 for at least 0.9 s and reaches yEndValue 0 within 2.9 s.
        Host.Run(0.9f);
        Assert.Equal(5f, door.position.y);
        Host.Run(2);
        Assert.Equal(0f, door.position.y);
    }

    [Fact]
    public void StampNeedsFourEntriesAndLandsFacingTheSurfaceWherever()
    {
        GameObject surface = GameObject.CreatePrimitive(PrimitiveType.Cube);
        surface.transform.localScale = new Vector3(20, 1, 20);
        // The cube's top face lies at y 0.
        surface.transform.position = new Vector3(0, -0.5f, 0);
        Collider ground = surface.GetComponent<BoxCollider>();
        var prefab = new GameObject("Print");
        prefab.AddComponent<Stamp>();
        Stamp.Made.Clear();
        GameObject root = Inactive("Stamper");
        root.transform.position = new Vector3(2, 1.5f, 3);
        StampHandler handler = Add<StampHandler>(root, "prefab", prefab);
        // Four sides at the root's place, given directions 0 to 3.
        GameObject[] sides = Enumerable.Range(0, 4).Select(i => Child("Side", root.transform, root.transform.position)).ToArray();
        for (int i = 0; i < 4; i++)
            Add<StampColliderChecker>(sides[i], "stamper", handler, "direction", i);
        root.SetActive(true);
        void Enter(params int[] which)
        {
            foreach (int i in which)
                sides[i].SendMessage("OnTriggerEnter", ground);
        }

        Enter(0, 1, 2, 3);
        Host.Step(1 / 60f); // 1.5 above the surface: out of reach
        Assert.Empty(Stamp.Made);

        // Now 0.5 above the surface, within reach.
        root.transform.position = new Vector3(2, 0.5f, 3);
        Enter(0, 1, 2);
        Host.Step(1 / 60f);
        Enter(3);
        // Side 2 leaves as side 3 enters, so only three sides are in.
        sides[2].SendMessage("OnTriggerExit", ground);
        Host.Step(1 / 60f);
        Assert.Empty(Stamp.Made);
        Enter(2);
        Host.Step(1 / 60f);
        Host.Step(1 / 60f);
        // With all four in, one copy lands at the root's x and z, 0.005 above the surface.
        Assert.Equal(new Vector3(2, 0.005f, 3), Assert.Single(Stamp.Made).position);

        // Moved elsewhere, a second copy lands in the same way and with the same rotation.
        root.transform.position = new Vector3(-4, 0.5f, 1);
        Enter(0, 1, 2, 3);
        Host.Step(1 / 60f);
        Assert.Equal(2, Stamp.Made.Count);
        Assert.Equal(new Vector3(-4, 0.005f, 1), Stamp.Made[1].position);
        Assert.Equal(0, Quaternion.Angle(Stamp.Made[0].rotation, Stamp.Made[1].rotation), 2);
        // Its forward points down, into the surface.
        Assert.Equal(Vector3.down, Stamp.Made[1].forward);
    }

    [Fact]
    public void DoorsAndRoadBlocksAnswerOnlyTheirLayer()
    {
        GameObject door = Inactive("Door");
        Animator doorAnim = door.AddComponent<Animator>();
        // The mask 1 << 8 answers only colliders on layer 8.
        Add<DoorHandler>(door, "triggerLayer", 1 << 8);
        GameObject block = Inactive("Block");
        Animator blockAnim = block.AddComponent<Animator>();
        GameObject zone = Child("Zone", block.transform, Vector3.zero);
        // The RoadBlock sits on the child Zone, while the animator it sets is on the parent Block.
        Add<RoadBlock>(zone, "triggerLayer", 1 << 8);
        door.SetActive(true);
        block.SetActive(true);
        Host.Step(1 / 60f);
        Collider other = On(0), player = On(8);

        foreach (GameObject go in new[] { door, zone })
        {
            // A collider on layer 0 entering and leaving sets no bool on either animator.
            go.SendMessage("OnTriggerEnter", other);
            go.SendMessage("OnTriggerExit", other);
        }
        Assert.False(doorAnim.GetBool("Open") || doorAnim.GetBool("Close") || blockAnim.GetBool("Show"));

        door.SendMessage("OnTriggerEnter", player);
        zone.SendMessage("OnTriggerEnter", player);
        // Layer 8 entering sets Open on the door and Show on the block.
        Assert.True(doorAnim.GetBool("Open") && blockAnim.GetBool("Show"));
        Assert.False(doorAnim.GetBool("Close"));
        door.SendMessage("OnTriggerExit", player);
        zone.SendMessage("OnTriggerExit", player);
        // Leaving sets Close on the door and clears Show on the block.
        Assert.True(doorAnim.GetBool("Close"));
        Assert.False(blockAnim.GetBool("Show"));
    }

    [Fact]
    public void GlobeSpinsAndSortingOrderIsSetWhenEnabled()
    {
        GameObject globe = Inactive("Globe");
        Transform earth = Child("Earth", globe.transform, Vector3.zero).transform;
        earth.localRotation = Quaternion.Euler(20, 0, 0);
        Add<GlobeSpinning>(globe, "spinSpeed", 30f);
        globe.SetActive(true);
        // 30 per second for 5.5 s gives 165.
        Host.Run(5.5f);
        Assert.Equal(165, globe.transform.eulerAngles.y, 1);
        // The earth keeps its 20 tilt and ends at twice the globe's yaw, 330, so it turns about
        // the vertical on top of its parent's turn.
        Assert.True(Vector3.Distance(new Vector3(20, 330, 0), earth.eulerAngles) < 0.1f);

        GameObject sign = Inactive("Sign");
        Renderer r = sign.AddComponent<MeshRenderer>();
        MeshRendererOrder order = Add<MeshRendererOrder>(sign, "Order", 3);
        sign.SetActive(true);
        Assert.Equal(3, r.sortingOrder);
        // The new Order is written while the component is disabled and reaches the renderer when
        // it is enabled again.
        order.enabled = false;
        order.Order = 7;
        order.enabled = true;
        Assert.Equal(7, r.sortingOrder);
    }

    [Fact]
    public void MovePointSnapsToStartThenMovesToEndAndFires()
    {
        int done = 0;
        var onComplete = new UnityEvent();
        onComplete.AddListener(() => done++);
        GameObject go = Inactive("Lift");
        // Away from both points, so the snap to start shows.
        go.transform.position = new Vector3(9, 9, 9);
        MovePoint mp = Add<MovePoint>(go, "startPoint", new Vector3(1, 2, 3), "endPoint", new Vector3(5, 2, 3), "duration", 2f, "onComplete", onComplete);
        go.SetActive(true);
        Host.Step(1 / 60f);
        Assert.Equal(new Vector3(1, 2, 3), go.transform.position);

        mp.MovePointEnd();
        // Half of the 2 s duration puts x half way, at 3, and onComplete has not fired yet.
        Host.Run(1);
        Assert.Equal(3, go.transform.position.x, 2);
        Assert.Equal(0, done);
        // At the end x is 5 and onComplete has fired once.
        Host.Run(1.1f);
        Assert.Equal(5, go.transform.position.x, 2);
        Assert.Equal(1, done);

        // With debug on, the next step snaps back to start and the move runs again, firing a
        // second time.
        Host.Set(mp, "debug", true);
        Host.Step(1 / 60f);
        Assert.Equal(1, go.transform.position.x, 2);
        Host.Run(2.1f);
        Assert.Equal(5, go.transform.position.x, 2);
        Assert.Equal(2, done);
    }

    [Fact]
    public void VineSlideDropsAndRestoresClimbingDrag()
    {
        GameObject p = Inactive("Player");
        AutoHandPlayer player = p.AddComponent<AutoHandPlayer>();
        // Drag is 5 beforehand, so the restore to 7 shows that it comes from normalClimbingDrag.
        player.climbingDrag = 5;
        GameObject vine = Inactive("Vine");
        Animator anim = vine.AddComponent<Animator>();
        VineSlideHandler slide = Add<VineSlideHandler>(vine, "player", player, "normalClimbingDrag", 7f);
        p.SetActive(true);
        vine.SetActive(true);
        Host.Step(1 / 60f);

        // Starting the slide sets VineSliding and drops the climbing drag to 0.
        slide.StartAnim();
        Assert.True(anim.GetBool("VineSliding"));
        Assert.Equal(0f, player.climbingDrag);
        slide.EndAnim();
        Assert.Equal(7f, player.climbingDrag);
    }

    [Fact]
    public void CombineMeshesMergesSourcesInTheirWorldPose()
    {
        MeshFilter a = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<MeshFilter>();
        a.transform.position = new Vector3(2, 0, 0);
        Transform holder = new GameObject("Holder").transform;
        holder.position = new Vector3(0, 3, 0);
        holder.rotation = Quaternion.Euler(0, 90, 0);
        holder.localScale = new Vector3(2, 2, 2);
        MeshFilter b = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<MeshFilter>();
        b.transform.parent = holder;
        // Under the holder, b sits at (0, 3, 0) plus (2, 0, 0) turned 90 about y, which is (0, 3,
        // -2), scaled 2 and turned 90.
        b.transform.localPosition = new Vector3(1, 0, 0);
        b.transform.localRotation = Quaternion.identity;
        b.transform.localScale = new Vector3(1, 1, 1);
        Mesh cube = a.sharedMesh;
        GameObject go = Inactive("Combiner");
        MeshFilter target = go.AddComponent<MeshFilter>();
        MeshConbiner combiner = Add<MeshConbiner>(go, "sourceMeshFilters", new List<MeshFilter> { a, b }, "targetMeshFilter", target);
        go.SetActive(true);

        // The combine method is found as the only one marked ContextMenu and called through
        // reflection.
        typeof(MeshConbiner).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.IsDefined(typeof(ContextMenu))).Invoke(combiner, null);

        Mesh merged = target.mesh;
        // The target gets a new mesh, not the cube's own.
        Assert.NotSame(cube, merged);
        // b's indices follow a's, shifted by the 8 vertices of the first cube.
        Assert.Equal(cube.triangles.Concat(cube.triangles.Select(i => i + 8)), merged.triangles);
        // a's vertices are moved by its position, then b's are scaled by 2, turned 90 about y and
        // moved to (0, 3, -2).
        Vector3[] expected = cube.vertices.Select(v => v + new Vector3(2, 0, 0))
            .Concat(cube.vertices.Select(v => new Vector3(0, 3, -2) + Quaternion.Euler(0, 90, 0) * (v * 2))).ToArray();
        Assert.Equal(expected, merged.vertices);
    }

    [Fact]
    public void RouteTakesChildrenInOrderAndGizmosJoinThem()
    {
        Vector3[] at = { Vector3.zero, new Vector3(1, 0, 5), new Vector3(4, 2, 5) };
        GameObject route = Inactive("Route"), lines = Inactive("Lines");
        Transform[] points = at.Select(p => Child("Point", route.transform, p).transform).ToArray();
        foreach (Vector3 p in at)
            Child("Point", lines.transform, p);
        CCRoute r = route.AddComponent<CCRoute>();
        lines.AddComponent<CCLines>();
        route.SetActive(true);
        lines.SetActive(true);
        // RoutePoints are the route's children in order.
        Assert.Equal(points, r.RoutePoints);

        route.SendMessage("OnDrawGizmos");
        lines.SendMessage("OnDrawGizmos");
        // Each point is joined back to the one before it, yellow for the route and then blue for
        // the lines.
        var segments = new[] { (at[1], at[0]), (at[2], at[1]) };
        Assert.Equal(segments.Select(s => (s.Item1, s.Item2, Color.yellow)).Concat(segments.Select(s => (s.Item1, s.Item2, Color.blue))), Gizmos.Lines);
    }

    [Fact]
    public void DropdownSampleShowsSelectionOrError()
    {
        GameObject go = Inactive("Sample");
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown plain = go.AddComponent<TMP_Dropdown>(), withPlaceholder = go.AddComponent<TMP_Dropdown>();
        DropdownSample sample = Add<DropdownSample>(go, "text", text, "dropdownWithoutPlaceholder", plain, "dropdownWithPlaceholder", withPlaceholder);
        go.SetActive(true);

        plain.value = 2;
        withPlaceholder.value = 0;
        sample.OnButtonClick();
        // The plain dropdown's value comes first, then the value of the one with a placeholder.
        Assert.Equal("Selected values:\n2 - 0", text.text);
        // -1 on the placeholder dropdown means no selection, while 0 still counts as one.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
    }
}
