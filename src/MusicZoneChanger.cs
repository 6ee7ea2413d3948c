/*
 * When a collider on layer 14 enters, asks AudioManager to play musicName unless that name equals
 * AudioManager's PrevMusicName.
 */
using UnityEngine;

public class MusicZoneChanger : MonoBehaviour
{

    int triggerLayer = 14;

    [SerializeField] string musicName;
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == triggerLayer)
        {
            if(musicName != AudioManager.Instance.PrevMusicName) 
            {
                AudioManager.Instance.PlayMusic(musicName);
            }
        }
    }
}
