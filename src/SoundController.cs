using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays clips by name. Each play adds its own AudioSource to the camera.
/// </summary>
public class SoundController : MonoBehaviour
{
    public Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    List<AudioClip> soundList = new List<AudioClip>();
    public GameObject theCamera;
    private List<AudioSource> audioSources = new List<AudioSource>();

    // Start is called before the first frame update
    void Start()
    {
        // Clips are keyed by asset name, so two clips with the same name make Add throw.
        soundList = Resources.LoadAll<AudioClip>("Sounds/").ToList();
        foreach (AudioClip audioClip in soundList)
        {
            sounds.Add(audioClip.name, audioClip);
        }
    }

    public void PlaySound(string name)
    {
        AudioSource newAudioSource = theCamera.AddComponent<AudioSource>();
        newAudioSource.clip = sounds[name];
        newAudioSource.volume = 0.5f;
        newAudioSource.Play();
        audioSources.Add(newAudioSource);
    }

    public void ToggleSoundPlayOnLoop(string name)
    {
        // The first call starts a looping copy; the next call with the same name stops it, and
        // Update destroys it.
        AudioSource loopingSource = audioSources.Find(a => a.loop && a.clip == sounds[name]);
        if (loopingSource != null)
        {
            loopingSource.loop = false;
            loopingSource.Stop();
            return;
        }
        // A fresh source starts with loop false, so negating it yields true.
        AudioSource newAudioSource = theCamera.AddComponent<AudioSource>();
        newAudioSource.volume = 0.5f;
        newAudioSource.loop = !newAudioSource.loop;
        newAudioSource.clip = sounds[name]; 
        newAudioSource.Play();
        audioSources.Add(newAudioSource);
       
    }

    // Update is called once per frame
    void Update()
    {
        if (audioSources.Count > 0 && audioSources != null )
        {
            // Iterating over a copy allows removal inside the loop. Finished one-shot sources are
            // destroyed, while looping ones stay.
            foreach(AudioSource a in audioSources.ToList())
            {
                if (!a.isPlaying)
                {
                    Destroy(a);
                    audioSources.Remove(a);
                }
            }
        }
        
    }
}
