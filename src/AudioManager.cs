/*
 * Plays music and sound effects from an inspector-set array of SoundBase entries, and sets mixer
 * volumes. One instance is kept as Instance and survives scene loads. Awake gives each MusicBase
 * entry its own child GameObject, and PlayMusic and StopMusic find it by SoundName. PlayMusic
 * records the last music name, so losing headset tracking stops that track and regaining tracking
 * plays it again. PlaySound puts a sound on an AudioSource of the caller's object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Both dictionaries are keyed by SoundName and filled together in Awake, so a music name is in
    /// both or in neither.
    /// </summary>
    private Dictionary<string, GameObject> musicObjects = new Dictionary<string, GameObject>();
    private Dictionary<string, MusicBase> musicBases = new Dictionary<string, MusicBase>();
    public static AudioManager Instance;
    [SerializeField] private AudioMixer audioMixer;

    private string prevMusicName = "StarterZone";

    [SerializeField] private SoundBase[] sounds;

    #region Enable/Disable

    private void Awake()
    {
        // A second AudioManager removes only its own component and skips the setup below, leaving
        // the first one as Instance.
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(this);
            return;
        }


        //Create GameObjects for music clips
        foreach (SoundBase sound in sounds)
        {
            // Exact type match, so entries of a subclass of MusicBase are not set up as music.
            // Dictionary.Add throws if two music entries share a SoundName.
            if (sound.GetType() == typeof(MusicBase))
            {
                GameObject go = new GameObject();
                go.name = sound.SoundName + "-Music";
                go.transform.parent = gameObject.transform;
                musicObjects.Add(sound.SoundName, go);
                musicBases.Add(sound.SoundName, (MusicBase)sound);
            }
        }

        DontDestroyOnLoad(this);
    }

    private void OnEnable()
    {
        OVRManager.TrackingAcquired += OVRManager_TrackingAcquired;
        OVRManager.TrackingLost += OVRManager_TrackingLost;
    }

    private void OnDisable()
    {
        OVRManager.TrackingAcquired -= OVRManager_TrackingAcquired;
        OVRManager.TrackingLost -= OVRManager_TrackingLost;
    }

    /// <summary>
    /// Stops the last track played; TrackingAcquired later restarts it from the beginning, picking
    /// a clip again if it has several.
    /// </summary>
    private void OVRManager_TrackingLost()
    {
       StopMusic(prevMusicName);
    }

    private void OVRManager_TrackingAcquired()
    {
        PlayMusic(prevMusicName);
    }
    #endregion

    //Play Music
    #region Music
    public string PrevMusicName { get => prevMusicName; }


    public void PlayMusic(string musicName)
    {
        MusicBase s = musicBases[musicName];
        
        if (s == null) return;

        GameObject go = musicObjects[musicName];
        
        if (go == null) return;

        //Check if gameobject has an audiosource on it, if not add one
        AudioSource source = go.GetComponent<AudioSource>();
        if (!source)
        {
            source = go.AddComponent<AudioSource>();
        }

        //Get Audio clip
        if (s.AudioClips.Length > 1)
        {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
            // be picked.
            source.clip = s.AudioClips[Random.Range(0, s.AudioClips.Length)];
        }
        else
        {
            source.clip = s.AudioClips[0];
        }

        //Set audioMixerGroup
        source.outputAudioMixerGroup = s.AudioMixerGroup;
        source.volume = s.Volume;


        // Music uses MaxPitch as is; only PlaySound picks a random pitch between MinPitch and
        // MaxPitch.
        source.pitch = s.MaxPitch;

        source.spatialBlend = s.SpatialBlend;

        source.loop = s.Loop;


        //Set Rolloff curve
        if (s.CustomRollOff)
        {
            source.rolloffMode = AudioRolloffMode.Custom;
            source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, s.RollOffCurve);
        }
        else
        {
            source.rolloffMode = AudioRolloffMode.Logarithmic;
        }

        //Save music name
        prevMusicName = musicName;

        //Smoothen transition
        s.Snapshot.TransitionTo(0.5f);

        //Play clip
        source.Play();
    }

    private void StopMusic(string musicName)
    {
        if (musicBases[musicName] == null) return;

        GameObject go = musicObjects[musicName];

        if (go == null) return;

        //Check if gameobject has an audiosource on it, if not return
        AudioSource source = go.GetComponent<AudioSource>();
        if (!source)
        {
            return;
        }

        //Stop clip
        source.Stop();
    }
    #endregion



    //Play Sound
    #region SoundEffects
    public void PlaySound(GameObject target, string soundName)
    {
        //Find sound from array
        SoundBase s = System.Array.Find(sounds, sound => sound.SoundName == soundName);

        // Array.Find returns the first entry with a matching name, or null, in which case nothing
        // plays.
        if (s == null) return;

        //Target where sound is coming from
        AudioSource source = target.GetComponent<AudioSource>();
        // A target keeps one AudioSource, so a new sound on it replaces whatever clip that source
        // was playing.
        if (!source)
        {
            source = target.AddComponent<AudioSource>();
        }



        if (s.AudioClips.Length > 1)
        {
            source.clip = s.AudioClips[Random.Range(0, s.AudioClips.Length)];
        }
        else
        {
            source.clip = s.AudioClips[0];
        }

        //Set audioMixerGroup
        source.outputAudioMixerGroup = s.AudioMixerGroup;
        source.volume = s.Volume;

        if (s.MinPitch == s.MaxPitch)
        {
            source.pitch = s.MaxPitch;
        }
        else
        {
            source.pitch = Random.Range(s.MinPitch, s.MaxPitch);
        }

        source.spatialBlend = s.SpatialBlend;

        source.loop = s.Loop;

        //Set Rolloff curve
        if (s.CustomRollOff)
        {
            source.rolloffMode = AudioRolloffMode.Custom;
            source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, s.RollOffCurve);
        }
        else
        {
            source.rolloffMode = AudioRolloffMode.Logarithmic;
        }

        source.Play();
    }

    public IEnumerator FadeOutSound(GameObject target)
    {
        //Quickly fade out sound
        AudioSource source = target.GetComponent<AudioSource>();

        if (!source) yield break;

        // Drops 0.005 per frame, so a source at volume 1 takes 200 frames, about 3.3 s at 60 fps.
        // The volume is left at 0 until the next PlaySound on this target sets it from its
        // SoundBase.
        while (source.volume > 0)
        {
            source.volume -= 0.005f;
            yield return null;
        }

        source.Stop();
    }
    #endregion

    //Set volume

    #region Volume

    public void SetVolume(string mixerGroupName, float volume)
    {
        // Turns a linear 0..1 value into decibels with 20·log10: 1 gives 0 dB, 0.5 about -6 dB and
        // 0.1 gives -20 dB. Zero is sent as -80 because log10(0) is negative infinity. The name
        // must match a parameter exposed on audioMixer.
        if (volume == 0)
        {
            audioMixer.SetFloat(mixerGroupName, -80);
        }
        else
        {
            audioMixer.SetFloat(mixerGroupName, Mathf.Log10(volume) * 20);
        }
    }
    #endregion
}
