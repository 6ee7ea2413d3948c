/*
 * Moves the object back and forth between startPos and endPos, plus offset, on an ease-in-out
 * curve. sinTime advances with unscaled time, Evaluate maps it to a 0-to-1 blend, and when the
 * target is reached SwapPositions exchanges the ends and restarts the timer. With forShooting set,
 * movement pauses while the parent ShootingChallenge is running.
 */
using UnityEngine;

public class TransformInterpolator : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField] bool useMovement;
    [SerializeField] Transform startPos;
    [SerializeField] Transform endPos;
    [SerializeField] float movementSpeed;
    [SerializeField] Vector3 offset;

    [Header("Dev options")]
    [SerializeField] bool forShooting;
    [SerializeField] bool adjustOffset;

    Transform currentPos, targetPos;
    float sinTime;
    ShootingChallenge shootingChallenge;

    void Start()
    {
        currentPos = startPos;
        targetPos = endPos;
        transform.position = currentPos.position + offset;

        if(forShooting)
        {
            shootingChallenge = GetComponentInParent<ShootingChallenge>();
        }
    }

    void Update()
    {
        if(adjustOffset) 
        {
            // Snaps to currentPos plus offset every frame so offset edits show live; when movement
            // is on, the lerp below overrides this.
            transform.position = currentPos.position + offset;
        }

        if(useMovement) 
        {
            if(forShooting)
            {
                if(shootingChallenge.ChallengeGoing)
                {
                    return;
                }
            }

            if (transform.position != targetPos.position + offset)
            {
                // Unscaled time keeps the motion running when Time.timeScale changes. The clamp
                // stops at pi, where Evaluate reaches 1 and the lerp lands on the target.
                sinTime += Time.unscaledDeltaTime * movementSpeed;
                sinTime = Mathf.Clamp(sinTime, 0, Mathf.PI);
                float timerResult = Evaluate(sinTime);
                transform.position = Vector3.Lerp(currentPos.position + offset, targetPos.position + offset, timerResult);
            }

            SwapPositions();
        }

    }

    void SwapPositions()
    {
        // Unity's Vector3 equality allows a tiny tolerance, so the swap happens once the lerp
        // reaches the target at sinTime = pi.
        if (transform.position != targetPos.position + offset)
        {
            return;
        }

        Transform tmp = currentPos;
        currentPos = targetPos;
        targetPos = tmp;
        sinTime = 0;
    }

    float Evaluate(float x)
    {
        // This is half a sine wave shifted up: x = 0 gives 0, pi/2 gives 0.5 and pi gives 1, with
        // zero slope at both ends.
        return 0.5f * Mathf.Sin(x - Mathf.PI / 2f) + 0.5f;
    }
}
