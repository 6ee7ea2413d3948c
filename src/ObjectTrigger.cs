/*
 * Shows a text, plays a monologue, or both, while the player camera is within triggerRange in
 * front of this object. Each frame, Update measures the angles between the object's forward and
 * the direction to the camera, then calls EnterTrigger or ExitTrigger. alreadyLooking makes these
 * act only when the state changes, and hasTriggered limits the audio to the first look when
 * playOnlyOnce is set.
 */
using UnityEngine;

public class ObjectTrigger : MonoBehaviour
{
    [Header("General")]
    [SerializeField] float triggerRange = 5f;
    [SerializeField] float lookAngleV = 30f;
    [SerializeField] float lookAngleH = 30f;
    [SerializeField] Transform playerCamera;
    [SerializeField] DisplayMode mode = DisplayMode.Both;
    [SerializeField] string monologueKey;

    [Header("Audio")]
    [SerializeField] bool playOnlyOnce = true;

    [Header("(Hover)Text")]
    [SerializeField] Canvas monologueCanvas;
    [SerializeField] TMPro.TextMeshProUGUI monologueText;
    [SerializeField] string textToDisplay;
    bool alreadyLooking;
    bool hasTriggered;

    void Start()
    {
        if (monologueCanvas != null)
        {
            monologueCanvas.enabled = false;
        }
    }

    void Update()
    {
        // The direction points from the object to the camera, so the check passes when the object
        // faces the camera, whichever way the camera looks.
        Vector3 direction = (playerCamera.position - transform.position).normalized;
        // The horizontal angle compares XZ projections and the vertical one compares YZ
        // projections. For example, with forward (0,0,1) and the camera at (1,0,1) relative to the
        // object, the horizontal angle is 45 degrees, outside the default 30.
        float horizontalAngle = Vector3.Angle(new Vector3(direction.x, 0, direction.z), new Vector3(transform.forward.x, 0, transform.forward.z));
        float verticalAngle = Vector3.Angle(new Vector3(0, direction.y, direction.z), new Vector3(0, transform.forward.y, transform.forward.z));
        float distance = Vector3.Distance(transform.position, playerCamera.position);

        if(horizontalAngle < lookAngleH && verticalAngle < lookAngleV && distance <= triggerRange)
        {
            //LookingAtObject
            EnterTrigger();
        }
        else
        {
            ExitTrigger();
        }
    }

    void EnterTrigger()
    {
        if(alreadyLooking)
        {
            return;
        }

        alreadyLooking = true;

        switch (mode)
        {
            case DisplayMode.Audio:
                PlayAudio();
                break;
            case DisplayMode.Text:
                ShowText();
                break;
            case DisplayMode.Both:
                PlayAudio();
                ShowText();
                break;
        }

        // This is set after PlayAudio runs, so the first look still plays the audio even with
        // playOnlyOnce.
        hasTriggered = true;
    }

    void ExitTrigger() 
    {
        if (!alreadyLooking)
        {
            return;
        }

        alreadyLooking = false;
        switch (mode)
        {
            // In Audio mode, looking away leaves the monologue playing.
            case DisplayMode.Audio:
                break;
            case DisplayMode.Text:
                HideText();
                break;
            case DisplayMode.Both:
                HideText();
                break;
        }

    }

    void PlayAudio()
    {
        if(playOnlyOnce && hasTriggered)
        {
            return;
        }

        MonologueManager.Instance.PlayMonologue(monologueKey);
    }

    void ShowText()
    {
        // Text and Both modes need monologueText and monologueCanvas assigned; Start only checks
        // the canvas.
        monologueText.text = textToDisplay;
        monologueCanvas.enabled = true;
    }

    void HideText()
    {
        monologueCanvas.enabled = false;
    }

    public enum DisplayMode
    {
        Audio,
        Text,
        Both
    }
}
