/*
 * Sets the Show bool on the parent Animator while colliders on triggerLayer enter this trigger,
 * and clears it when they leave.
 */
using UnityEngine;

public class RoadBlock : MonoBehaviour
{
    [SerializeField] LayerMask triggerLayer;
    Animator animator;

    private void Start()
    {
        animator = GetComponentInParent<Animator>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // 1 << layer turns the layer index into one bit; layer 8 gives 256, which matches only if
        // bit 8 is set in the mask.
        if(animator != null && ((1 << other.gameObject.layer) & triggerLayer.value) > 0)
        {
            animator.SetBool("Show", true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (animator != null && ((1 << other.gameObject.layer) & triggerLayer.value) > 0)
        {
            animator.SetBool("Show", false);
        }
    }
}
