/*
 * Plays background music. Start reads every "Music" game data entry after the first into a
 * playlist, shuffles it and adds a non-looping AudioSource. Update then calls NextTrack whenever
 * the current clip plus a one-second gap has run out, and other code can call NextTrack to switch
 * early. The source volume is always the track's own volume times the user volume from
 * ChangeVolume.
 */
using System.Collections.Generic;
using System.Linq;
using FrigateFramework;
using UnityEngine;

public class Jukebox : MonoBehaviour
{
    public static Jukebox ST;
    
    private float adjustedVolume = 1f;
    private float currentTrackVolume;
    
    private int currentTrack;
    /// <summary>
    /// Starts at 0, so the first Update plays the first shuffled track at once.
    /// </summary>
    private float playNewTrackTime;

    private List<MusicTrack> Tracks = new List<MusicTrack>();
    
    private AudioSource audioSource;
    
    private void Start()
    {
        if (ST == null)
        {
            ST = this;
        }

        // skip first - because it's default!
        var pointers = GameData.GetType("Music").Skip(1);
        foreach (var pointer in pointers)
        {
            string trackName = pointer.Get<string>("Name");
            string trackAuthor = pointer.Get<string>("Author");
            string trackLink = pointer.Get<string>("Link");
            var trackSound = pointer.Get<AudioClip>("Sound");
            var trackVolume = pointer.Get<float>("Volume");
            
            Tracks.Add(new MusicTrack(trackName, trackAuthor, trackLink, trackSound, trackVolume));
        }
        
        // Sorting by a fresh random key per track shuffles the order once per session.
        Tracks = Tracks.OrderBy(track => Random.value).ToList();

        audioSource = gameObject.AddComponent<AudioSource>();
        
        audioSource.loop = false;
        audioSource.spatialize = false;
        audioSource.Stop();
    }

    public void ChangeVolume(float val)
    {
        if (audioSource == null)
        {
            return;
        }
        
        // Applies the new user volume to the playing track's own volume. With track volume 0.8 and
        // user 0.5, the source reads 0.4; changing the user volume to 1 gives 0.8 * 1 = 0.8.
        adjustedVolume = val;
        audioSource.volume = currentTrackVolume * adjustedVolume;
    }

    public string GetMusicCreditsString()
    {
        // Builds one "Author - Name" line per track, in playlist order.
        return Tracks.Select(track => track.Author + " - " + track.Name + "\n").Aggregate((full, next) => full + next);
    }
    
    private void Update()
    {
        NewTrackCheck();
    }
    
    private void NewTrackCheck()
    {
        if (Time.time < playNewTrackTime)
        {
            return;
        }
        
        NextTrack();
    }

    public void NextTrack()
    {
        var track = Tracks[currentTrack];
        
        audioSource.Stop();
        currentTrackVolume = track.Volume;
        audioSource.volume = track.Volume * adjustedVolume;
        audioSource.clip = track.Sound;
        audioSource.Play();        
        // A 120-second clip started at time 30 schedules the next track at 151.
        playNewTrackTime = Time.time + track.Sound.length + 1f;

        // Wraps round: with 4 tracks, index 3 is followed by 0.
        currentTrack = (currentTrack + 1) % Tracks.Count;
    }
}

class MusicTrack
{
    public readonly string Name;
    public readonly string Author;
    public readonly string Link;
    public readonly AudioClip Sound;
    public readonly float Volume;
    public MusicTrack(string name, string author, string link, AudioClip sound, float volume)
    {
        Name = name;
        Author = author;
        Link = link;
        Sound = sound;
        Volume = volume;
    }
}
