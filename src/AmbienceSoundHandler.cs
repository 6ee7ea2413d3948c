/*
 * Plays an ambience sound at random intervals while a collider on layer 9 is inside this object's
 * trigger. A timer counts down each active frame, and it pauses, keeping its value, while that
 * collider is outside.
 */
using UnityEngine;

public class AmbienceSoundHandler : MonoBehaviour
{
    [SerializeField] float timerMin = 5f, timerMax = 10f;
    [SerializeField] SoundBase ambienceSoundBase;

    float timer = 5f;

    bool active = false;

    private void Update()
    {
        if(active)
        {
            if(timer <= 0)
            {
                AudioManager.Instance.PlaySound(gameObject, ambienceSoundBase.SoundName);
                // The timer starts at 5, so the first sound comes after 5 seconds of active time.
                // Each later gap is drawn between timerMin and timerMax.
                timer = Random.Range(timerMin, timerMax);
            }

            timer -= Time.deltaTime;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 9)
        {
            active = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 9)
        {
            active = false;
        }
    }
}
