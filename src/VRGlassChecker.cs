/*
 * When CheckForPlayer is called and this object is closer than stopDistance to the main camera,
 * freezes its Rigidbody and asks the SceneTransitionManager to load scene 2 asynchronously,
 * passing the AutoHandPlayer object.
 */
using UnityEngine;

public class VRGlassChecker : MonoBehaviour
{
    [SerializeField] private float stopDistance = 1f;
    private Transform playerFace;
    private Rigidbody rb;

    private void Awake()
    {
        playerFace = Camera.main.transform;
        rb = GetComponent<Rigidbody>();
    }

    public void CheckForPlayer()
    {
        if (Vector3.Distance(transform.position, playerFace.position) < stopDistance)
        {
            rb.constraints = RigidbodyConstraints.FreezeAll;
            SceneTransitionManager.Instance.GoToSceneAsync(2, Autohand.AutoHandPlayer.Instance.gameObject);
        }
    }
}
