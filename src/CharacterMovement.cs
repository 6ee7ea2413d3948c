/*
 * Drives a VR player body through a Rigidbody. Thumbstick input builds a damped throttle, the
 * headset's yaw turns the body, and shoulder buttons or the right stick turn it in steps or
 * smoothly. Awake finds the single OVRCameraRig among this object and its parents. Update waits
 * until OVRManager is initialized, then subscribes UpdateTransform to the rig's UpdatedAnchors,
 * and OnDisable unsubscribes it. Each anchor update runs UpdateTransform and then
 * UpdateController, which places the rig vertically, calls UpdateMovement to read input, damps
 * MoveThrottle, moves the Rigidbody only when grounded, and feeds the measured displacement back
 * into the throttle.
 */
using System;
using UnityEngine;

//Based on OVRPlayerController!!
public class CharacterMovement : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// UpdateController multiplies this by 100 and by deltaTime to size each frame's step.
    /// </summary>
    public float MovementSpeed = 8.0f;
    /// <summary>
    /// Input reaches the throttle through moveInfluence = Acceleration * 0.1 * MoveScale; at 60 fps
    /// MoveScale is 1, so a full forward push adds 0.01 per frame.
    /// </summary>
    public float Acceleration = 0.1f;
    /// <summary>
    /// Each frame the throttle is divided by 1 + Damping * 60 * deltaTime; at 60 fps that is 1.3,
    /// so x and z lose about 23% per frame.
    /// </summary>
    public float Damping = 0.3f;
    /// <summary>
    /// Scales backward and sideways stick input only; forward input is not reduced.
    /// </summary>
    public float BackAndSideDampen = 0.5f;
    public float JumpForce = 0.3f;
    public float RotationAmount = 1.5f;
    /// <summary>
    /// Degrees turned by one snap-stick push or one shoulder-button press.
    /// </summary>
    public float RotationRatchet = 45.0f;

    [Tooltip("The player will rotate in fixed steps if Snap Rotation is enabled.")]
    public bool SnapRotation = true;
    public bool useProfileData = true;
    public bool HmdResetsY = true;
    public bool HmdRotatesY = true;
    public float GravityModifier = 0.379f;
    public bool EnableRotation = true;
    /// <summary>
    /// Reference frame rate: SimulationRate * Time.deltaTime equals 1 at 60 fps and 2 at 30 fps,
    /// which keeps per-second movement the same across frame rates.
    /// </summary>
    private float SimulationRate = 60f;

    /// <summary>
    /// UpdateMovement adds input here, and UpdateController damps it and adds back the measured
    /// horizontal displacement.
    /// </summary>
    private Vector3 MoveThrottle = Vector3.zero;
    private float MoveScale = 1.0f;
    private float MoveScaleMultiplier = 1.0f;
    private float RotationScaleMultiplier = 1.0f;
    /// <summary>
    /// Its yaw sets the direction of stick movement; UpdateMovement reads it on every call, so it
    /// must be assigned.
    /// </summary>
    [SerializeField] private Transform playerCentralEyeCam;

    [NonSerialized]
    public bool Teleported;

    protected Rigidbody Rb;
    protected CapsuleCollider RbCol;

    public float InitialYRotation { get; private set; }

    protected OVRCameraRig CameraRig = null;
    private bool playerControllerEnabled = false;
    /// <summary>
    /// Null means no pose is saved. It is set on the first UpdateController call with
    /// useProfileData and cleared once the pose is restored.
    /// </summary>
    private OVRPose? InitialPose;
    [NonSerialized]
    public float CameraHeight;
    public event Action<Transform> TransformUpdated;
    public event Action CameraUpdated;
    public event Action PreCharacterMove;
    private bool HaltUpdateMovement;
    /// <summary>
    /// Last frame's shoulder-button states, so a held button turns only on its press.
    /// </summary>
    private bool prevHatLeft = false;
    private bool prevHatRight = false;
    private float buttonRotation = 0f;
    /// <summary>
    /// Written by OnSlope's raycast and read afterwards for the surface normal, so OnSlope must run
    /// before the normal is used.
    /// </summary>
    private RaycastHit slopeHit;
    [SerializeField] private LayerMask groundLayerMask;
    private bool ReadyToSnapTurn; // Set to true when the thumbstick is centered, a snap turn sets it to false until then.
    #endregion

    void Start()
    {
        // Awake leaves CameraRig null when it finds no rig or several, and warns.
        if (CameraRig == null)
        {
            return;
        }

        //Add eye-depth as a camera offset from the player controller
        var p = CameraRig.transform.localPosition;
        // Shifts the rig forward by the profile's eye depth relative to the body.
        p.z = OVRManager.profile.eyeDepth;
        CameraRig.transform.localPosition = p;
    }

    void Awake()
    {
        Rb = GetComponent<Rigidbody>();
        RbCol = GetComponent<CapsuleCollider>();

        // UpdateController and OnSlope both use these components without null checks; these lines
        // only warn.
        if (Rb == null) Debug.LogWarning("CharacterMovement: No Rigidbody attached.");
        if (RbCol == null) Debug.LogWarning("CharacterMovement: No CapsuleCollider attached.");

        // We use OVRCameraRig to set rotations to cameras,
        // and to be influenced by rotation
        OVRCameraRig[] CameraRigs = gameObject.GetComponentsInParent<OVRCameraRig>();

        // Only exactly one rig is accepted. With none or several, CameraRig stays null, Start
        // returns early and Update never subscribes UpdateTransform.
        if (CameraRigs.Length == 0)
            Debug.LogWarning("CharacterMovement: No OVRCameraRig attached.");
        else if (CameraRigs.Length > 1)
            Debug.LogWarning("CharacterMovement: More then 1 OVRCameraRig attached.");
        else
            CameraRig = CameraRigs[0];

        // Captured once here; ResetOrientation restores this yaw.
        InitialYRotation = transform.rotation.eulerAngles.y;
    }

    void OnDisable()
    {
        // Unsubscribes only what Update subscribed; clearing the flag lets Update subscribe again
        // when the component is re-enabled.
        if (playerControllerEnabled)
        {
            OVRManager.display.RecenteredPose -= ResetOrientation;

            if (CameraRig != null)
            {
                CameraRig.UpdatedAnchors -= UpdateTransform;
            }
            playerControllerEnabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The flag keeps the handlers from being added twice, and Update returns every frame until
        // OVRManager reports initialization.
        if (!playerControllerEnabled)
        {
            if (OVRManager.OVRManagerinitialized)
            {
                OVRManager.display.RecenteredPose += ResetOrientation;

                if (CameraRig != null)
                {
                    CameraRig.UpdatedAnchors += UpdateTransform;
                }
                playerControllerEnabled = true;
            }
            else
                return;
        }
    }

    // Invoked by OVRCameraRig's UpdatedAnchors callback. Allows the Hmd rotation
    // to update the facing direction of the player.
    public void UpdateTransform(OVRCameraRig rig)
    {
        // Reads CameraRig rather than the rig argument; these are the same object because only
        // CameraRig is subscribed.
        Transform root = CameraRig.trackingSpace;
        Transform centerEye = CameraRig.centerEyeAnchor;

        if (HmdRotatesY && !Teleported)
        {
            // Saved and restored around the body rotation so the tracking space keeps its world
            // pose while the body turns to the headset's yaw.
            Vector3 prevPos = root.position;
            Quaternion prevRot = root.rotation;

            // Only yaw is taken, so head pitch and roll never tilt the body.
            transform.rotation = Quaternion.Euler(0.0f, centerEye.rotation.eulerAngles.y, 0.0f);

            root.position = prevPos;
            root.rotation = prevRot;
        }

        UpdateController();

        if (TransformUpdated != null)
        {
            TransformUpdated(root);
        }
    }

    protected virtual void UpdateController()
    {
        if (useProfileData)
        {
            if (InitialPose == null)
            {
                // Save the initial pose so it can be recovered if useProfileData
                // is turned off later.
                InitialPose = new OVRPose()
                {
                    position = CameraRig.transform.localPosition,
                    orientation = CameraRig.transform.localRotation
                };
            }

            var p = CameraRig.transform.localPosition;
            // In the local frame the capsule bottom is at center.y - height/2. With height 2 and
            // center.y 1, FloorLevel puts the rig at 0 and EyeLevel at the profile's eye height.
            // Other origin types leave y unchanged.
            if (OVRManager.instance.trackingOriginType == OVRManager.TrackingOrigin.EyeLevel)
            {
                p.y = OVRManager.profile.eyeHeight - (0.5f * RbCol.height) + RbCol.center.y;
            }
            else if (OVRManager.instance.trackingOriginType == OVRManager.TrackingOrigin.FloorLevel)
            {
                p.y = -(0.5f * RbCol.height) + RbCol.center.y;
            }
            CameraRig.transform.localPosition = p;
        }
        else if (InitialPose != null)
        {
            // Return to the initial pose if useProfileData was turned off at runtime
            CameraRig.transform.localPosition = InitialPose.Value.position;
            CameraRig.transform.localRotation = InitialPose.Value.orientation;
            InitialPose = null;
        }

        // Updated before CameraUpdated fires, so subscribers see this frame's value.
        CameraHeight = CameraRig.centerEyeAnchor.localPosition.y;

        if (CameraUpdated != null)
        {
            CameraUpdated();
        }

        // Input is added to MoveThrottle before damping, so new input is damped in the same frame.
        UpdateMovement();

        Vector3 moveDirection = Vector3.zero;

        float motorDamp = (1.0f + (Damping * SimulationRate * Time.deltaTime));
        MoveThrottle.x /= motorDamp;
        // Only positive y is damped; a downward throttle is left as it is.
        MoveThrottle.y = (MoveThrottle.y > 0.0f) ? MoveThrottle.y / motorDamp : MoveThrottle.y;
        MoveThrottle.z /= motorDamp;

        // Turns the throttle into this frame's displacement; the factor is 1 at 60 fps.
        moveDirection += MoveThrottle * SimulationRate * Time.deltaTime;


        if (PreCharacterMove != null)
        {
            PreCharacterMove();
            Teleported = false;
        }

        // The expected horizontal position: the current local position plus moveDirection, with y
        // removed by the (1,0,1) scale so vertical motion never counts.
        Vector3 oldPosition = Vector3.Scale(Rb.transform.localPosition + moveDirection, (new Vector3(1, 0, 1)));
        // On slopes under 40 degrees the step is projected onto the surface, so it follows the
        // incline instead of pushing into it or off it.
        if (OnSlope()) {
            moveDirection = Vector3.ProjectOnPlane(moveDirection, slopeHit.normal);
        }

        // No step is applied while airborne, but the throttle above has already been damped.
        if (IsGrounded())
        {
            // The step is moveDirection * MovementSpeed * 100 * deltaTime. At 60 fps, with a
            // moveDirection length of 0.01 and a speed of 8, that is about 0.133 units per frame.
            Rb.MovePosition(transform.position + moveDirection * MovementSpeed * 100 * Time.deltaTime);
        }

        //if we moved enough than update position and add to throttle 
        Vector3 newPosition = Vector3.Scale(Rb.transform.localPosition, (new Vector3(1, 0, 1)));

        // When the measured and expected horizontal positions differ, the difference, divided by
        // the same 60 * deltaTime factor, is added to the throttle; when they match, nothing
        // changes.
        if (oldPosition != newPosition)
        {
            MoveThrottle += (newPosition - oldPosition) / (SimulationRate * Time.deltaTime);
        }
    }

    public virtual void UpdateMovement()
    {
        if (HaltUpdateMovement)
            return;

        // Rebuilt each call as 60 * deltaTime, giving 1 at 60 fps and 2 at 30 fps, so the throttle
        // added per second stays the same.
        MoveScale = 1.0f;

        MoveScale *= SimulationRate * Time.deltaTime;

        // Set rotation of body to direction of headset
        Quaternion rot = playerCentralEyeCam.transform.rotation;
        Vector3 euler = rot.eulerAngles;
        // Zeroing pitch and roll keeps looking up or down from tilting the movement direction.
        euler.z = euler.x = 0f;
        rot = Quaternion.Euler(euler);

        // Modifiy movement based on controller orientation
        float moveInfluence = Acceleration * 0.1f * MoveScale * MoveScaleMultiplier;

        // Add movement for directional keys
        Vector2 gamepadAxis = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick);
        // With the stick centred on a slope, gravity is switched off so the body doesn't slide.
        // Any stick input, or ground that is flat, switches it back on.
        if (gamepadAxis.x == 0 && gamepadAxis.y == 0 && OnSlope()) {
            Rb.useGravity = false;
        } else
        {
            Rb.useGravity = true;
            // Each direction is handled on its own so that only backward and sideways input get
            // BackAndSideDampen; a diagonal push adds both components.
            if (gamepadAxis.y > 0.0f)
                MoveThrottle += rot * (gamepadAxis.y * transform.lossyScale.z * moveInfluence * Vector3.forward);
            
            if (gamepadAxis.y < 0.0f)
                MoveThrottle += rot * (Mathf.Abs(gamepadAxis.y) * transform.lossyScale.z * moveInfluence * BackAndSideDampen * Vector3.back);
            
            if (gamepadAxis.x < 0.0f)
                MoveThrottle += rot * (Mathf.Abs(gamepadAxis.x) * transform.lossyScale.x * moveInfluence * BackAndSideDampen * Vector3.left);
            
            if (gamepadAxis.x > 0.0f)
                MoveThrottle += rot * (gamepadAxis.x * transform.lossyScale.x * moveInfluence * BackAndSideDampen * Vector3.right);
            
        }

        // Rotate
        if (EnableRotation)
        {
            Vector3 euler2 = transform.rotation.eulerAngles;

            float rotateInfluence = SimulationRate * Time.deltaTime * RotationAmount * RotationScaleMultiplier;

            bool curHatLeft = OVRInput.Get(OVRInput.Button.PrimaryShoulder);
            // Turns only on the press, when the button goes from up to down, so holding it turns
            // once.
            if (curHatLeft && !prevHatLeft)
                euler2.y -= RotationRatchet;
            prevHatLeft = curHatLeft;

            bool curHatRight = OVRInput.Get(OVRInput.Button.SecondaryShoulder);
            if (curHatRight && !prevHatRight)
                euler2.y += RotationRatchet;
            prevHatRight = curHatRight;

            // Consumed once per call and then cleared.
            euler2.y += buttonRotation;
            buttonRotation = 0f;
            
            // Snap mode turns one RotationRatchet per stick push. ReadyToSnapTurn re-arms only
            // after the stick leaves both the left and right positions.
            if (SnapRotation)
            {
                if (OVRInput.Get(OVRInput.Button.SecondaryThumbstickLeft))
                {
                    if (ReadyToSnapTurn)
                    {
                        euler2.y -= RotationRatchet;
                        ReadyToSnapTurn = false;
                    }
                }
                else if (OVRInput.Get(OVRInput.Button.SecondaryThumbstickRight))
                {
                    if (ReadyToSnapTurn)
                    {
                        euler2.y += RotationRatchet;
                        ReadyToSnapTurn = false;
                    }
                }
                else
                {
                    ReadyToSnapTurn = true;
                }
            }
            else
            {
                // Smooth mode: at 60 fps a full right push turns RotationAmount degrees per frame,
                // 1.5 by default.
                Vector2 secondaryAxis = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick);
                euler2.y += secondaryAxis.x * rotateInfluence;
            }

            // Update rotation
            Rb.MoveRotation(Quaternion.Euler(euler2));
        }
    }

    //Checks if the player is on the ground
    bool IsGrounded()
    {
        // A one-element buffer is enough because only whether any ground-layer collider lies
        // within 0.6 units of the transform position matters.
        Collider[] col = new Collider[1];
        return Physics.OverlapSphereNonAlloc(transform.position, 0.6f, col, groundLayerMask) > 0;
    }

    bool OnSlope()
    {
        // The ray starts at the capsule centre's height and reaches half the capsule height plus
        // 0.2 downward; with center.y 1 and height 2 it ends 0.2 below the transform position.
        if (Physics.Raycast(new Vector3(this.transform.position.x, this.transform.position.y + RbCol.center.y, this.transform.position.z), Vector3.down, out slopeHit, RbCol.height / 2 + 0.2f, groundLayerMask))
        {
            float angle = Vector3.Angle(Vector3.up, slopeHit.normal);
            // Flat ground at 0 degrees and inclines of 40 degrees or more don't count as slopes; a
            // 30-degree hit returns true.
            return angle < 40 && angle != 0;
        }
        return false;
    }

    public void ResetOrientation()
    {
        // Runs on headset recenter, and only when head yaw isn't already turning the body; it
        // restores the yaw captured in Awake.
        if (HmdResetsY && !HmdRotatesY)
        {
            Vector3 euler = transform.rotation.eulerAngles;
            euler.y = InitialYRotation;
            transform.rotation = Quaternion.Euler(euler);
        }
    }
}
