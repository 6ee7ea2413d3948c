/*
 * Drives a pause menu with a main panel and an options panel. On each enable it moves the parent
 * anchor to its follow point and records the main panel's local pose. Opening options slides the
 * main panel aside and turns it. Resume restores both panels, clears IsPaused and deactivates the
 * menu.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public static bool IsPaused;

    [SerializeField] GameObject mainPanel;
    [SerializeField] GameObject optionsPanel;

    PauseMenuAnchor anchor;

    Vector3 startPos;
    Quaternion startRot;

    private void Awake()
    {
        anchor = GetComponentInParent<PauseMenuAnchor>();
    }

    private void OnEnable()
    {
        anchor.SetNewPos();

        startPos = mainPanel.transform.localPosition;
        startRot = mainPanel.transform.localRotation;
    }

    public void Resume()
    {
        ResetAllPanels();
        IsPaused = false;
    }

    public void OpenOptions()
    {
        MovePanel(mainPanel, 1f);
        optionsPanel.SetActive(true);
    }

    public void CloseOptions()
    {
        MovePanel(mainPanel, 0f);
        optionsPanel.SetActive(false);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ResetAllPanels()
    {
        mainPanel.SetActive(true);
        MovePanel(mainPanel, 0f);

        optionsPanel.SetActive(false);
        MovePanel(optionsPanel, 0f);

        gameObject.SetActive(false);
    }

    void MovePanel(GameObject obj, float index)
    {
        // Offsets are taken from the main panel's recorded pose, even for the options panel. Index
        // 1 moves the panel -1.1 on x and -0.2 on z and turns it 20 degrees less in yaw; index 0
        // puts it back at that pose.
        obj.transform.localPosition = new Vector3(startPos.x - 1.1f * index, startPos.y, startPos.z - 0.2f * index);
        obj.transform.localRotation = Quaternion.Euler(startRot.eulerAngles.x, startRot.eulerAngles.y - 20f * index, startRot.eulerAngles.z);
    }
}
