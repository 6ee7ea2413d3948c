/*
 * Serializable per-gun names and UI data held inside a GunBase. IGun.Shoot passes FireSoundName or
 * EmptySoundName to AudioManager.PlaySound, where a name with no match plays nothing. PistolGun
 * uses FireVFXKey as an ObjectPooler key, and an unknown key makes that lookup throw.
 */
using UnityEngine;

[System.Serializable]
public class GunInfo
{
    [Header("VFX")]
    [SerializeField] private string fireVFXKey;

    [Header("Sound")]
    [SerializeField] private string fireSoundName;
    [SerializeField] private string emptySoundName;

    [Header("UI Information")]
    [SerializeField] private string gunName;
    [SerializeField] private Sprite previewImage;
    [TextArea(4, 4)]
    [SerializeField] private string description = "";

    public string FireVFXKey { get => fireVFXKey; set => fireVFXKey = value; }
    public string FireSoundName { get => fireSoundName; set => fireSoundName = value; }
    public string EmptySoundName { get => emptySoundName; set => emptySoundName = value; }
    public string GunName { get => gunName; set => gunName = value; }
    public Sprite PreviewImage { get => previewImage; set => previewImage = value; }
    public string Description { get => description; set => description = value; }
}
