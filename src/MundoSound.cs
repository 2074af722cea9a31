/*
 * Plays a clip on a new object's AudioSource, destroys that object once the clip's length has
 * passed, and returns the source.
 */
using UnityEngine;

public static class MundoSound
{
    public static AudioSource Play(AudioClip clip)
    {
        GameObject go = new GameObject("Sound");
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        Object.Destroy(go, clip.length);
        return source;
    }
}
