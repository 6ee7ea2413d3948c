/*
 * Describes a sound as an asset: a lookup name, a mixer group, a set of clips, and playback
 * settings for volume, pitch range, looping and 3D falloff, with an optional custom roll-off
 * curve. Values are set in the inspector and exposed read-only through properties for the audio
 * code to apply.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Sound", menuName = "MazeMayhem/Audio/Create new sound")]
public class SoundBase : ScriptableObject
{
    [SerializeField] string soundName;
    public string SoundName { get { return soundName; } }

    [SerializeField] AudioMixerGroup audioMixerGroup;
    public AudioMixerGroup AudioMixerGroup { get { return audioMixerGroup; } }

    [SerializeField] AudioClip[] audioClips;
    public AudioClip[] AudioClips { get { return audioClips; } }

    [Space(10)]
    [Header("sound settings")]
    [Range(0f,1f)]
    [SerializeField] float volume = 0.8f;
    public float Volume { get { return volume; } }

    /// <summary>
    /// The Range attributes only limit the inspector sliders; nothing here keeps minPitch at or
    /// below maxPitch.
    /// </summary>
    [Range(0.1f,3f)]
    [SerializeField] float minPitch = 1f;
    public float MinPitch { get { return minPitch; } }

    [Range(0.1f,3f)]
    [SerializeField] float maxPitch = 1f;
    public float MaxPitch { get { return maxPitch; } }

    [SerializeField] bool loop;
    public bool Loop { get { return loop; } }

    [Space(10)]
    [Header("3d sound options")]
    [Range(0f, 1f)]
    [SerializeField] float spatialBlend;
    public float SpatialBlend { get { return spatialBlend; } }

    [SerializeField] float maxDistance = 20f;
    public float MaxDistance { get { return maxDistance; } }

    [Space(10)]
    [SerializeField] bool customRollOff;
    public bool CustomRollOff { get { return customRollOff; } }
    [SerializeField] AnimationCurve rollOffCurve;
    public AnimationCurve RollOffCurve { get { return rollOffCurve; } }
}
