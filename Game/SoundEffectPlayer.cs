using System.Linq;
using FrigateFramework;
using UnityEngine;

/// <summary>
/// Plays the SoundEffect record of a ClassName from a new object, destroyed when the clip ends.
/// </summary>
public static class SoundEffectPlayer {
    public static void PlaySoundHere(string name, Vector3 position) {
        var source = CreateSource(name);
        if (source != null) {
            source.transform.position = position;
        }
    }

    /// <summary>
    /// The new object is a child of parent, at its origin, and follows it.
    /// </summary>
    public static void PlaySoundHere(string name, Transform parent) {
        var source = CreateSource(name);
        if (source != null) {
            source.transform.SetParent(parent, false);
        }
    }

    private static AudioSource CreateSource(string name) {
        var record = GameData.GetType("SoundEffect").FirstOrDefault(p => p.ClassName == name);
        if (record == null) {
            Debug.LogError("No sound effect named " + name);
            return null;
        }

        var source = new GameObject("SoundEffect " + name).AddComponent<AudioSource>();
        source.clip = record.Get<AudioClip>("Sound");
        source.volume = record.Get<float>("Volume");
        source.Play();
        Object.Destroy(source.gameObject, source.clip.length);
        return source;
    }
}
