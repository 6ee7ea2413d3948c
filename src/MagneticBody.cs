/*
 * Marks a rigidbody as magnetic with an index, a strength multiplier, and enter and exit events.
 * Start caches the Rigidbody in body for code that reads it.
 */
using UnityEngine;
using Autohand;

[RequireComponent(typeof(Rigidbody))]
[HelpURL("https://app.gitbook.com/s/5zKO0EvOjzUDeT2aiFk3/auto-hand/extras/magnetic-forces")]
public class MagneticBody : MonoBehaviour {
    public int magneticIndex;
    [HideInInspector]
    public Rigidbody body;
    public float strengthMultiplyer = 1f;
    public UnityMagneticEvent magneticEnter;
    public UnityMagneticEvent magneticExit;

    void Start() {
        body = GetComponent<Rigidbody>();
    }
}
