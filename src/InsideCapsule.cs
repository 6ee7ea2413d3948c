using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InsideCapsule : MonoBehaviour
{
    [SerializeField] private Animator panelAnimator;
    private SimulationCapsule capsule;

    private void Start()
    {
        capsule = GetComponentInParent<SimulationCapsule>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the player, who carries CharacterMovement, is held still and sent on; a prop or a
        // hand entering does nothing.
        CharacterMovement movement = other.GetComponent<CharacterMovement>();
        if (movement == null)
        {
            return;
        }
        movement.enabled = false;
        capsule.CloseCapsule();
        capsule.InsideCapsule();
        panelAnimator.SetTrigger("Fade");
        // The load runs in a coroutine on this object, so disabling it within 1.5 seconds cancels
        // the load.
        StartCoroutine(ChangeScene());
    }

    private IEnumerator ChangeScene()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("HubScaled");
    }
}
