/*
 * Plays voice monologues by key through a single AudioSource on a persistent singleton. Awake
 * registers each serialized MonologueData. PlayMonologue stops whatever is playing, starts the
 * requested clip and stamps its time and flags. Update then checks every entry each frame, firing
 * AfterDelayEvent once DelayForEvent seconds have passed since a play, and OnFinishEvent when a
 * playing entry's audio has stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class MonologueData
{
    [Header("Needed")]
    public string key;
    public AudioClip Clip;

    [Header("Repeat")]
    public bool PlayOnlyOnce;
    public float DelayForEvent;
    public UnityEvent AfterDelayEvent;

    [Header("Other")]
    public UnityEvent OnFinishEvent;

    /// <summary>
    /// A value of -1 means no delay event is pending. PlayMonologue sets it to the play time, and
    /// Update resets it to -1 after firing.
    /// </summary>
    [HideInInspector] public float LastPlayedTime = -1f;
    [HideInInspector] public bool HasBeenPlayed;
    [HideInInspector] public bool IsPlaying;

    public bool ShouldTriggerDelayEvent()
    {
        // For example, a clip played at time 10 with a delay of 3 returns true from time 13 on.
        return LastPlayedTime >= 0f && Time.time - LastPlayedTime >= DelayForEvent;
    }
}


[RequireComponent(typeof(AudioSource))]
public class MonologueManager : MonoBehaviour
{
    // Singleton instance
    public static MonologueManager Instance { get; private set; }

    Dictionary<string, MonologueData> monologues = new Dictionary<string, MonologueData>();
    // Variables
    [SerializeField] MonologueData[] monologueDatas;

    AudioSource audioSource;

    private void Awake()
    {
        // Singleton pattern implementation
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        audioSource = GetComponent<AudioSource>();

        // If a key appears twice in monologueDatas, the first entry is kept, because AddMonologue
        // ignores keys it already has.
        foreach(MonologueData monologueData in monologueDatas)
        {
            AddMonologue(monologueData.key, monologueData);
        }
    }

    private void Update()
    {
        foreach(KeyValuePair<string, MonologueData> monologue in monologues)
        {
            MonologueData monologueData = monologue.Value;
            // This is checked for every entry, not just the playing one, so a delay event still
            // fires after its clip was cut off by another monologue.
            if(monologueData.ShouldTriggerDelayEvent())
            {
                monologueData.AfterDelayEvent.Invoke();
                monologueData.LastPlayedTime = -1;
            }

            // With one shared AudioSource, a silent source means the playing entry has ended.
            // Entries that were cut off already had IsPlaying cleared, so they are not reported as
            // finished.
            if(monologueData.IsPlaying && !audioSource.isPlaying)
            {
                monologueData.OnFinishEvent.Invoke();
                monologueData.IsPlaying = false;
                if(monologueData.PlayOnlyOnce)
                {
                    monologueData.HasBeenPlayed = true;
                }
            }
        }
    }

    // Functions

    /// <summary>
    /// Adds a new monologue to the dictionary.
    /// </summary>
    /// <param name="key">The key of the new monologue.</param>
    /// <param name="data">The value of the new monologue.</param>
    public void AddMonologue(string key, MonologueData data)
    {
        // A second add with an existing key is ignored.
        if (!monologues.ContainsKey(key))
        {
            monologues[key] = data;
        }
    }

    /// <summary>
    /// Plays the audio clip associated with the given key.
    /// </summary>
    /// <param name="key">The key of the audio clip to play.</param>
    public void PlayMonologue(string key)
    {
        if (monologues.ContainsKey(key))
        {
            // HasBeenPlayed is set on every start below, so a play-once monologue stays blocked
            // even if it was cut off before the end.
            if (!monologues[key].PlayOnlyOnce || !monologues[key].HasBeenPlayed)
            {
                if (audioSource.isPlaying)
                {
                    audioSource.Stop();
                    audioSource.time = 0;

                    // A monologue cut off here has not finished, so it fires no OnFinishEvent.
                    foreach (MonologueData monologueData in monologues.Values)
                    {
                        monologueData.IsPlaying = false;
                    }
                }

                audioSource.clip = monologues[key].Clip;
                audioSource.Play();
                // Starts the countdown for AfterDelayEvent, which Update checks.
                monologues[key].LastPlayedTime = Time.time;
                monologues[key].HasBeenPlayed = true;
                monologues[key].IsPlaying = true;
            }
        }
    }

    /// <summary>
    /// IsPlaying is left set here, so on the next frame Update sees the silent source and fires
    /// OnFinishEvent for the entry that was playing.
    /// </summary>
    public void ResetLastTimePlayed(string key)
    {
        if (monologues.ContainsKey(key))
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }

            monologues[key].LastPlayedTime = -1;
        }
    }
}
