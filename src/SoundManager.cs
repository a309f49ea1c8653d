using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    /// <summary>
    /// The clips that can be played, found by name (BGM by its path).
    /// </summary>
    public AudioClip[] clips;

    private AudioSource seSource;
    private AudioSource bgmSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        seSource = gameObject.AddComponent<AudioSource>();
        bgmSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Plays a sound effect where the manager stands, scaled by the SE volume setting.
    /// </summary>
    public void Play(string name, float volume, float pitch)
    {
        Play(name, transform.position, volume, pitch);
    }

    /// <summary>
    /// Plays a sound effect at position, scaled by the SE volume setting.
    /// </summary>
    public void Play(string name, Vector3 position, float volume, float pitch)
    {
        transform.position = position;
        seSource.pitch = pitch;
        seSource.PlayOneShot(Find(name), volume * GameConfig.instance.soundVolume);
    }

    /// <summary>
    /// Loops the music at path, at the BGM volume setting.
    /// </summary>
    public void PlayBGM(string path)
    {
        bgmSource.clip = Find(path);
        bgmSource.volume = GameConfig.instance.musicVolume;
        bgmSource.loop = true;
        bgmSource.Play();
    }

    private AudioClip Find(string name)
    {
        foreach (var clip in clips)
        {
            if (clip.name == name)
            {
                return clip;
            }
        }

        Debug.LogError("Sound not found: " + name);
        return null;
    }
}
