/*
 * Plays effects by clip name through a cache of AudioSources added to this object, one per name,
 * created on first play and reused after.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects by index or clip name, one AudioSource per clip.
/// </summary>
public class SoundSFX : MonoSingleton<SoundSFX>
{
    public AudioClip[] clips = new AudioClip[0];

    Dictionary<string, AudioSource> dicSource = new Dictionary<string, AudioSource>();

    public static AudioSource Play(SFXIndex index)
    {
        return Play(index.ToString());
    }

    public static AudioSource Play(string clipName)
    {
        var sfx = Instance;
        AudioSource source;
        // A destroyed cached source tests false and is replaced. A name with no matching clip
        // still gets a source, with a null clip.
        if (!sfx.dicSource.TryGetValue(clipName, out source) || !source)
        {
            source = sfx.gameObject.AddComponent<AudioSource>();
            source.clip = Array.Find(sfx.clips, c => c && c.name == clipName);
            sfx.dicSource[clipName] = source;
        }
        source.Play();
        return source;
    }
}
