using UnityEngine;

/// <summary>
/// Button A toggles the minimap and button X toggles the pause menu.
/// </summary>
public class PlayerController : MonoBehaviour
{
    [SerializeField] private GameObject minimapObj;
    [SerializeField] private GameObject pausemenuObj;
    [SerializeField] private GameObject leftHandRayInteractor;
    [SerializeField] private GameObject rightHandRayInteractor;

    private bool activeMap = false;
    // Update is called once per frame
    void Update()
    {
        //Disable the rayinteractors when the menu is not active
        if (!PauseMenu.IsPaused)
        {
            // Forced off every frame while unpaused, so the rays show only with the pause menu.
            ToggleRayInteractors(false);
        }

        //Map
        if (OVRInput.GetDown(OVRInput.RawButton.A) && !PauseMenu.IsPaused)
        {
            ShowMinimap();
        }
        //Pause  
        if (OVRInput.GetDown(OVRInput.RawButton.X))
        {
            // Pressing X closes an open map first, so map and menu never show together; A is
            // ignored while paused.
            if (activeMap) 
                ShowMinimap();

            ShowPauseMenu();
        }
    }

    //Shows the minimap
    private void ShowMinimap()
    {
        activeMap = !activeMap;
        minimapObj.SetActive(activeMap);
    }

    //Shows the pause menu
    private void ShowPauseMenu()
    {
        // Panels are reset only when leaving pause, before the flag flips.
        if (PauseMenu.IsPaused)
        {
            pausemenuObj.GetComponent<PauseMenu>().ResetAllPanels();
        }

        Debug.Log(PauseMenu.IsPaused);
        PauseMenu.IsPaused = !PauseMenu.IsPaused;

        ToggleRayInteractors(PauseMenu.IsPaused);

        pausemenuObj.SetActive(PauseMenu.IsPaused);
    }

    //Disable or enable rayinteractos for pausemenu
    private void ToggleRayInteractors(bool toggle)
    {
        leftHandRayInteractor.SetActive(toggle);
        rightHandRayInteractor.SetActive(toggle);
    }
}
