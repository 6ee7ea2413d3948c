/*
 * Each frame, rotates this object about its local Y axis and its first child about world Y, both
 * by spinSpeed degrees per second.
 */
using UnityEngine;

public class GlobeSpinning : MonoBehaviour
{
    [SerializeField] private float spinSpeed = 1f;
    private Transform globe;

    private void Start()
    {
        globe = transform.GetChild(0);
    }

    void Update()
    {
        var rot = Time.deltaTime * spinSpeed;
        transform.Rotate(0, rot, 0);
        globe.Rotate(0, rot, 0, Space.World);
    }
}
