/*
 * A serializable bundle of lookup keys and an effect duration stored inside an AmmoBase asset. The
 * same object is handed by reference through AmmoStats to IAmmo, so its setters change it for
 * every holder.
 */
using System;
using UnityEngine;

[Serializable]
public class AmmoInfo
{
    /// <summary>
    /// IAmmo.FireAt passes this key to ObjectPooler.ReturnPoolObject when it sends a projectile
    /// back to its pool.
    /// </summary>
    [SerializeField] private string prefabKey = "";
    [SerializeField] private string impactEffectKey = "";
    [SerializeField] private string impactSoundName = "";
    [SerializeField] private float impactEffectDuration = 2;

    #region GETTERS&SETTERS
    public string PrefabKey { get => prefabKey; set => prefabKey = value; }
    public string ImpactEffectKey { get => impactEffectKey; set => impactEffectKey = value; }
    public string ImpactSoundName { get => impactSoundName; set => impactSoundName = value; }
    public float ImpactEffectDuration { get => impactEffectDuration; set => impactEffectDuration = value; }
    #endregion
}
