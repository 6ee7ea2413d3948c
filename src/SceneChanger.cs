/*
 * When a collider on layer 14 enters this trigger, asks the SceneTransitionManager singleton to go
 * to scene 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    private int triggerLayer = 14;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == triggerLayer)
        {
            SceneTransitionManager.Instance.GoToScene(3);
        }
    }
}
