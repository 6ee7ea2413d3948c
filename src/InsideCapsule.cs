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
        // Every entering collider must carry CharacterMovement; turning it off holds the player
        // still.
        other.GetComponent<CharacterMovement>().enabled = false;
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
