/*
 * Reports to the StampHandler, under this checker's own direction, whether something touches its
 * trigger: true when a collider enters, false when one leaves.
 */
using UnityEngine;

public class StampColliderChecker : MonoBehaviour
{
    [SerializeField] private StampHandler stamper;
    [SerializeField] private StampColliderDirection direction;

    private void OnTriggerEnter(Collider other)
    {
        stamper.StampColliderStatusUpdate(direction, true);
    }

    private void OnTriggerExit(Collider other)
    {
        stamper.StampColliderStatusUpdate(direction, false);
    }
}
