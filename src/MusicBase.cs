/*
 * Extends a sound asset with an audio mixer snapshot, so music entries carry their own mixer state
 * alongside the shared sound settings.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "Music", menuName = "MazeMayhem/Audio/Create new Music")]
public class MusicBase : SoundBase
{
    [Header("music settings")]
    [SerializeField] AudioMixerSnapshot snapshot;

    public AudioMixerSnapshot Snapshot { get { return snapshot; } }
}
