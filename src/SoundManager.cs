using System;
using UnityEngine;

// Plays the named effect clips through the AudioSource beside it; a name without a clip plays nothing.
public class SoundManager : SSingleton<SoundManager>
{
    public AudioClip[] clips = new AudioClip[0];

    private AudioSource source;

    public bool Mute { get; set; }

    private void Awake()
    {
        _instance = this;
        source = GetComponent<AudioSource>();
    }

    public void Play(string name)
    {
        AudioClip clip = Array.Find(clips, c => c.name == name);
        if (!Mute && clip != null)
            source.PlayOneShot(clip);
    }
}
