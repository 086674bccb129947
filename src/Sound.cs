using System;
using UnityEngine;

/// <summary>
/// A named audio clip, as SoundController's inspector fields hold it.
/// </summary>
[Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
}
