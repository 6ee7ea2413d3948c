// Stand-in for the Oculus SDK (OVRManager, OVRInput, OVRCameraRig, OVRPose) and the Oculus
// Interaction SDK's IHandGrabUseDelegate. There is no headset: the host sets the buttons, sticks,
// tracking state and anchors that the device would report.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OVRProfile
{
    public float eyeHeight;
    public float eyeDepth;
}

public class OVRDisplay
{
    public event Action RecenteredPose;

    public void RecenterPose() => RecenteredPose?.Invoke();
}

public class OVRManager : MonoBehaviour
{
    public enum TrackingOrigin
    {
        EyeLevel,
        FloorLevel
    }

    static bool tracked = true;

    public static OVRManager instance;
    public static bool OVRManagerinitialized;
    public static OVRProfile profile = new OVRProfile();
    public static OVRDisplay display = new OVRDisplay();
    public static event Action TrackingAcquired;
    public static event Action TrackingLost;

    public TrackingOrigin trackingOriginType = TrackingOrigin.EyeLevel;

    private void Awake()
    {
        instance = this;
        OVRManagerinitialized = true;
    }

    // Host: the headset gains or loses tracking.
    public static void SetTracked(bool value)
    {
        if (tracked == value)
            return;
        tracked = value;
        (value ? TrackingAcquired : TrackingLost)?.Invoke();
    }

    internal static void Clear()
    {
        tracked = true;
        instance = null;
        OVRManagerinitialized = false;
        profile = new OVRProfile();
        display = new OVRDisplay();
        TrackingAcquired = null;
        TrackingLost = null;
    }
}

public struct OVRPose
{
    public Vector3 position;
    public Quaternion orientation;
}

public class OVRCameraRig : MonoBehaviour
{
    public Transform trackingSpace;
    public Transform centerEyeAnchor;

    public event Action<OVRCameraRig> UpdatedAnchors;

    private void Update() => UpdatedAnchors?.Invoke(this);
}

public static class OVRInput
{
    public enum Button
    {
        One,
        PrimaryShoulder,
        SecondaryShoulder,
        SecondaryThumbstickLeft,
        SecondaryThumbstickRight
    }

    public enum RawButton
    {
        A,
        X
    }

    public enum Controller
    {
        Active,
        LTouch,
        RTouch
    }

    public enum Axis2D
    {
        PrimaryThumbstick,
        SecondaryThumbstick
    }

    static readonly HashSet<(Button, Controller)> buttons = new HashSet<(Button, Controller)>();
    static readonly HashSet<RawButton> raw = new HashSet<RawButton>();
    static readonly HashSet<RawButton> rawBefore = new HashSet<RawButton>();
    static readonly Dictionary<Axis2D, Vector2> axes = new Dictionary<Axis2D, Vector2>();

    // Host: holds or releases a button on a controller.
    public static void SetButton(Button button, bool held, Controller controller = Controller.Active)
    {
        if (held)
            buttons.Add((button, controller));
        else
            buttons.Remove((button, controller));
    }

    // Host: holds or releases a raw button.
    public static void SetButton(RawButton button, bool held)
    {
        if (held)
            raw.Add(button);
        else
            raw.Remove(button);
    }

    // Host: where a stick is pushed.
    public static void SetAxis(Axis2D axis, Vector2 value) => axes[axis] = value;

    // The active controller reads a button held on any controller.
    public static bool Get(Button button, Controller controller = Controller.Active)
    {
        if (controller != Controller.Active)
            return buttons.Contains((button, controller));
        foreach (var held in buttons)
            if (held.Item1 == button)
                return true;
        return false;
    }

    public static Vector2 Get(Axis2D axis) => axes.TryGetValue(axis, out Vector2 value) ? value : default;

    // True in the first step in which the button is held.
    public static bool GetDown(RawButton button) => raw.Contains(button) && !rawBefore.Contains(button);

    internal static void Remember()
    {
        rawBefore.Clear();
        rawBefore.UnionWith(raw);
    }

    internal static void Clear()
    {
        buttons.Clear();
        raw.Clear();
        rawBefore.Clear();
        axes.Clear();
    }
}

namespace Oculus.Interaction.HandGrab
{
    public interface IHandGrabUseDelegate
    {
        void BeginUse();
        void EndUse();
        float ComputeUseStrength(float strength);
    }
}
