/*
 * Loads scenes behind a FadeScreen fade-out, through a static Instance that the newest Awake
 * claims. GoToScene waits fadeDuration seconds and then loads synchronously. GoToSceneAsync
 * disables player movement, fades, and then loads asynchronously. While loading it feeds progress
 * to an optional slider and re-enables movement once activation is allowed.
 */
using System.Collections;
using Autohand;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitionManager : MonoBehaviour
{
    public FadeScreen fadeScreen;
    private bool asyncGoing;
    public static SceneTransitionManager Instance;

    private void Start()
    {
        asyncGoing = false;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // The existing Instance is destroyed and this one takes its place.
            Destroy(Instance);
            Instance = this;
        }
    }

    public void GoToScene(int sceneIndex)
    {
        StartCoroutine(GoToSceneRoutine(sceneIndex));
    }

    IEnumerator GoToSceneRoutine(int sceneIndex)
    {
        fadeScreen.FadeOut();
        yield return new WaitForSeconds(fadeScreen.fadeDuration);
        SceneManager.LoadScene(sceneIndex);
    }
    
    public void GoToSceneAsync(int sceneIndex, GameObject player)
    {
        // asyncGoing is only set back to false in Start, so after the first async request every
        // later call on this instance returns at once.
        if (asyncGoing) return;
        asyncGoing = true;
        player.GetComponent<AutoHandPlayer>().useMovement = false;
        StartCoroutine(GoToSceneAsyncRoutine(sceneIndex, player));
    }

    IEnumerator GoToSceneAsyncRoutine(int sceneIndex, GameObject player)
    {
        fadeScreen.FadeOut();

        float fadeTimer = 0;
        while (fadeTimer < fadeScreen.fadeDuration)
        {
            fadeTimer += Time.deltaTime;
            yield return null;
        }

        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneIndex);
        operation.allowSceneActivation = false;

        while (!operation.isDone)
        {
            if (fadeScreen.loadingbarSlider != null) fadeScreen.loadingbarSlider.normalizedValue = operation.progress;
            // While allowSceneActivation is false, progress stops at 0.9, so reaching 0.9 is the
            // cue to activate; the slider therefore tops out near 0.9.
            if (operation.progress >= 0.9f)
            {
                operation.allowSceneActivation = true;
                player.GetComponent<AutoHandPlayer>().useMovement = true;
            }
            
            yield return null;
        }
        
    }
}
