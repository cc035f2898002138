/*
 * Holds the game-wide audio singleton: the first instance survives scene loads and later copies
 * destroy themselves. It plays background music on start and offers one-shot SFX playback and a
 * timed music fade-out. On request it collects every AudioSourceTag in the scene into SFX or music
 * lists and applies the matching slider volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Source")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;
    public         AudioSource AudioSource;
    public AudioSourceTag[] audioSourceTags;
    public List<AudioSource> SfxList;
    public List<AudioSource> MusicList;
    public AudioClip bgMusic;
   

    public static AudioManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    private void Start()
    {
        if (musicSource != null)
        {
            musicSource.clip = bgMusic;
            musicSource.Play();
        }
    }

    public void AudioManagerFinder()
    {
        // Find all AudioSources with the AudioSourceTag component
        audioSourceTags = FindObjectsOfType<AudioSourceTag>();

        // Loop through and process each AudioSourceTag
        foreach (AudioSourceTag tag in audioSourceTags)
        {
            // The lists are appended to, not cleared, so each call adds every found source again.
            if (tag.AudioType == AudioTypeEnums.SFX)
            {
                SfxList.Add(tag.GetComponent<AudioSource>());
                // Volumes are set from the current slider values at call time.
                tag.GetComponent<AudioSource>().volume = SFXsliderValue;
            }
            else
            {
                MusicList.Add(tag.GetComponent<AudioSource>());
                tag.GetComponent<AudioSource>().volume = MusicsliderValue;
            }
        }
    }


    public void PlaySFX(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }


    private bool isFadingOut = false;
    public float fadeOutDuration = 2f;

    public void StartFadeOut()
    {
        // isFadingOut blocks a second fade from starting while one is running.
        if (!isFadingOut)
        {
            isFadingOut = true;
            if (musicSource != null)
            {
                StartCoroutine(FadeOut());
            }
        }
    }

    private IEnumerator FadeOut()
    {
        float startVolume = musicSource.volume;
        float startTime = Time.time;

        while (Time.time < startTime + fadeOutDuration)
        {
            float timePassed = Time.time - startTime;
            float fadeRatio = timePassed / fadeOutDuration;
            // Linear fade: with fadeOutDuration 2 and startVolume 1, volume is 0.5 one second in.
            musicSource.volume = Mathf.Lerp(startVolume, 0f, fadeRatio);
            yield return null; // Wait for the next frame
        }

        // The source is stopped at zero volume and left there; the old volume is not restored.
        musicSource.Stop(); // Stop the audio source after fading out
        isFadingOut = false;
    }

    // Fields for the sliders
    public float SFXsliderValue;
    public float MusicsliderValue;
}
