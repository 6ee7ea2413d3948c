/*
 * Once MovePointEnd is called, moves the object from startPoint to endPoint in world space over
 * duration seconds, then fires onComplete. Ticking debug in the inspector also starts the move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MovePoint : MonoBehaviour
{
    [SerializeField] Vector3 startPoint;
    [SerializeField] Vector3 endPoint;
    [SerializeField] float duration;

    [SerializeField] bool debug;

    [SerializeField] UnityEvent onComplete;

    void Start()
    {
        transform.position = startPoint;
    }

    private void Update()
    {
        if (debug)
        {
            MovePointEnd();
        }
    }

    public void MovePointEnd()
    {
        // Clearing debug stops Update from starting a new coroutine every frame.
        debug = false;
        StartCoroutine(FadeRoutine());
    }

    IEnumerator FadeRoutine()
    {
        float timer = 0;

        while (timer <= duration)
        {
            // Each axis is interpolated linearly; for example, with duration 2, timer 0.5 puts the
            // object a quarter of the way along.
            Vector3 newPosition = new Vector3(Mathf.Lerp(startPoint.x, endPoint.x, timer / duration), Mathf.Lerp(startPoint.y, endPoint.y, timer / duration), Mathf.Lerp(startPoint.z, endPoint.z, timer / duration));
            transform.position = newPosition;
            timer += Time.deltaTime;
            yield return null;
        }

        // The last step stops short of 1, so the move ends exactly at endPoint.
        transform.position = endPoint;
        onComplete.Invoke();
        StopCoroutine(FadeRoutine());
    }
}
