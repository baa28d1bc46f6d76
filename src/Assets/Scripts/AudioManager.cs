/*
 * Plays clips looked up by name in clips on one of three sources: one-shot sounds, background
 * music and a clip channel that can be stopped. The last Awake to run sets the static instance. An
 * unknown name logs a warning and leaves the source as it was.
 */
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioClip[] clips;
    public AudioSource soundSource;
    public AudioSource backgroundSource;
    public AudioSource clipSource;

    void Awake()
    {
        instance = this;
    }

    public void PlaySound(string clipName)
    {
        Play(soundSource, clipName, false);
    }

    public void PlayBackgroundClip(string clipName, bool loop)
    {
        Play(backgroundSource, clipName, loop);
    }

    public void PlaySoundClip(string clipName, bool loop)
    {
        Play(clipSource, clipName, loop);
    }

    public void StopSoundClip()
    {
        clipSource.Stop();
    }

    void Play(AudioSource source, string clipName, bool loop)
    {
        AudioClip clip = clips.FirstOrDefault(c => c.name == clipName);
        if (clip == null)
        {
            Debug.LogWarning("There's no audio clip " + clipName);
            return;
        }
        source.clip = clip;
        source.loop = loop;
        source.Play();
    }
}
