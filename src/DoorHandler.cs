/*
 * Drives the attached Animator's door: a collider on a layer chosen in triggerLayer fires "Open"
 * on entering this trigger and "Close" on leaving it.
 */
using UnityEngine;

public class DoorHandler : MonoBehaviour
{
    [SerializeField] private LayerMask triggerLayer;
    private Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Shifting 1 by the layer number gives that layer's bit, e.g. layer 14 gives 16384, and
        // the test passes only when the mask has it.
        if ((triggerLayer.value & (1 << other.gameObject.layer)) > 0)
            animator.SetTrigger("Open");
    }

    private void OnTriggerExit(Collider other)
    {
        if ((triggerLayer.value & (1 << other.gameObject.layer)) > 0)
            animator.SetTrigger("Close");
    }
}
