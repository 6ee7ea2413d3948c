using Autohand;
using UnityEngine;

// Makes the AutoHandPlayer jump when an OVR controller button is pressed
public class OVRJumpLink : MonoBehaviour
{
    public AutoHandPlayer player;
    public OVRInput.Controller controller;
    public OVRInput.Button jumpButton;

    /// <summary>
    /// Latches until the button is released, so one press gives one Jump(5f). Input is polled in
    /// FixedUpdate.
    /// </summary>
    private bool jumping = false;

    public void FixedUpdate()
    {
        if (!jumping && OVRInput.Get(jumpButton, controller))
        {
            jumping = true;
            player.Jump(5f);
        }

        if (jumping && !OVRInput.Get(jumpButton, controller))
        {
            jumping = false;
        }
    }
}
