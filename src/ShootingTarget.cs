/*
 * A pop-up target that tips to maxDownRotation around local z when hit and returns to
 * maxUpRotation after resetCooldown seconds. ShootingTargetCollision calls GoDown on ammo contact;
 * GoDown sets the down and rotate flags and adds scorePerHit to the parent ShootingChallenge.
 * Update eases the angle toward its goal and runs the cooldown, then calls GoUp.
 */
using UnityEngine;

public class ShootingTarget : MonoBehaviour
{
    [Header("Rotation Settings")]
    [SerializeField] private float maxDownRotation;
    [SerializeField] private float maxUpRotation;
    [SerializeField] private int rotationSpeed;
    [SerializeField] private float resetCooldown;

    [Header("Challenge Settings")]
    [SerializeField] private int scorePerHit;


    private bool down;
    private bool rotate;
    private float cooldown;

    private ShootingChallenge shootingChallenge;

    // Start is called before the first frame update
    void Start()
    {
        cooldown = resetCooldown;
        // Found once among the parents; GoDown dereferences it whenever scorePerHit is positive.
        shootingChallenge = GetComponentInParent<ShootingChallenge>();
    }

    // Update is called once per frame
    void Update()
    {
        //Rotate the shootingtarget to the endrotation
        if (rotate)
        {
            if (down)
            {
                Vector3 end = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, maxDownRotation);

                // Lerping by deltaTime * rotationSpeed covers part of the remaining gap each frame
                // and never quite reaches the goal, so within 0.5 degrees the angle snaps to the
                // end and rotation stops.
                if (Vector3.Distance(transform.localEulerAngles, end) > 0.5f)
                {
                    transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, end, Time.deltaTime * rotationSpeed);
                }
                else
                {
                    transform.localEulerAngles = end;
                    rotate = false;
                }
            }
            else
            {
                Vector3 end = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, maxUpRotation);

                if (Vector3.Distance(transform.localEulerAngles, end) > 0.5f)
                {
                    transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, end, Time.deltaTime * rotationSpeed);
                }
                else
                {
                    transform.localEulerAngles = end;
                    rotate = false;
                }
            }
        }

        //Reset the shootingtarget after cooldown
        if (cooldown < 0 && down)
        {
            GoUp();
        }
        else if (down)
        {
            cooldown -= Time.deltaTime;
        }
    }

    //Sets the shootingtarget towards the down state
    public void GoDown()
    {
        // Targets with a positive scorePerHit fall only while a challenge runs; those with zero or
        // less always fall and add no score.
        if (scorePerHit > 0 && !shootingChallenge.ChallengeGoing)
        {
            return;
        }

        rotate = true;
        down = true;

        if (scorePerHit > 0)
        {
            shootingChallenge.AddToScore(scorePerHit);
        }
    }

    //Sets the shootingtarget towards the up state
    public void GoUp()
    {
        rotate = true;
        down = false;
        cooldown = resetCooldown;
    }
    
    //Returns true if shootingtarget has the down state
    public bool CheckIfDownState()
    {
        if (down)
        {
            return true;
        }

        return false;
    }
}
