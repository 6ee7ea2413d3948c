/*
 * Wraps the capsule's Animator, setting the Open and Close triggers and the Inside bool on
 * request; if openCapsule is false in the Inspector, every call does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SimulationCapsule : MonoBehaviour
{
    [SerializeField] private bool openCapsule;
    private Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void OpenCapsule()
    {
        if (openCapsule)
            animator.SetTrigger("Open");
    }

    public void CloseCapsule()
    {
        if (openCapsule)
            animator.SetTrigger("Close");
    }

    public void InsideCapsule()
    {
        if (openCapsule)
            animator.SetBool("Inside", true);
    }
}
