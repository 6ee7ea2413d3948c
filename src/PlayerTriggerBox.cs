/*
 * Opens the linked capsule when any collider enters this trigger and closes it when one leaves,
 * with no filtering.
 */
using UnityEngine;

public class PlayerTriggerBox : MonoBehaviour
{
    [SerializeField] private SimulationCapsule capsule;

    private void OnTriggerEnter(Collider other)
    {
        capsule.OpenCapsule();
    }

    private void OnTriggerExit(Collider other)
    {
        capsule.CloseCapsule();
    }
}
