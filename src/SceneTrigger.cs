/*
 * When a collider carrying AutoHandPlayer enters this trigger, calls
 * transitionManager.GoToSceneAsync with 0 and that player's GameObject.
 */
using Autohand;
using UnityEngine;

public class SceneTrigger : MonoBehaviour
{
    [SerializeField]
    private string sceneName;
    [SerializeField]
    private SceneTransitionManager transitionManager;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<AutoHandPlayer>() != null)
        {
            transitionManager.GoToSceneAsync(0, other.gameObject);
        }
    }
}
