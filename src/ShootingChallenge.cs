/*
 * Runs a timed score challenge. StartChallenge resets the score and timer, Update counts the timer
 * down in unscaled time while the challenge runs, and ShootingTarget calls AddToScore on hits.
 * When the timer reaches zero, EndChallenge stops the challenge and keeps the best score in
 * highscore, which is shown on its text.
 */
using TMPro;
using UnityEngine;

public class ShootingChallenge : MonoBehaviour
{
    [SerializeField] private float startTimer;

    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI timerText;
    [SerializeField] private TextMeshProUGUI highscoreText;

    private float currentTimer;
    private int score;
    private int highscore;

    private bool challengeGoing = false;

    public bool ChallengeGoing => challengeGoing;

    // Start is called before the first frame update
    void Start()
    {
        timerText.text = "-";
        scoreText.text = "-";
        highscoreText.text = "-";

        currentTimer = startTimer;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentTimer > 0)
        {
            if (challengeGoing)
            {
                // Unscaled time keeps the countdown running even when Time.timeScale is 0 or
                // changed.
                currentTimer -= Time.unscaledDeltaTime;
                UpdateTimer(currentTimer);
            }
        }
        else
        {
            // Once the timer is zero, this branch calls EndChallenge on every later frame until
            // StartChallenge resets the timer. It also does so from the start if startTimer is 0
            // or less. highscore changes only when the score beats it.
            currentTimer = 0;
            EndChallenge();
        }
    }

    //Starts the shooting challenge
    public void StartChallenge()
    {
        if (challengeGoing)
        {
            return;
        }

        challengeGoing = true;
        score = 0;
        scoreText.text = score.ToString();
        currentTimer = startTimer;
        // Shows the raw float until the next Update replaces it with the minutes : seconds format.
        timerText.text = currentTimer.ToString();
    }

    //Ends the shooting challenge
    public void EndChallenge()
    {
        challengeGoing = false;
        timerText.text = "Finished";

        if (score > highscore)
        {
            highscore = score;
            highscoreText.text = highscore.ToString();
        }
    }

    //Adds the int to the total amount of score
    public void AddToScore(int amount)
    {
        score += amount;

        scoreText.text = score.ToString();
    }

    //Update the timerText
    private void UpdateTimer(float currentTime)
    {
        // Adding one second makes the display round up: 59.4 s left shows 01 : 00, and 0.5 s shows
        // 00 : 01.
        currentTime += 1;

        float minutes = Mathf.FloorToInt(currentTime / 60);
        float seconds = Mathf.FloorToInt(currentTime % 60);

        timerText.text = string.Format("{0:00} : {1:00}", minutes, seconds);
    }
}
