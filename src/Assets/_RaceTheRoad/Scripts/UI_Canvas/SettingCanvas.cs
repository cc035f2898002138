/*
 * Settings panel that survives scene loads. It opens the bug report URL, converts the music slider
 * into an AudioMixer level, swaps the notification icons, and shows or hides its main canvas on
 * request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

using Thirdweb;

public class SettingCanvas : MonoBehaviour
{

    [SerializeField] private GameObject MainCanvas;
    [SerializeField] private Slider Musicslider;

    [SerializeField] private GameObject notificationOn; // Notification on image
    [SerializeField] private GameObject notificationOff; // Notification off image
    [SerializeField] private AudioMixer mixer;
    [SerializeField] private string bugreportURL;

    private void Awake()
    {
        // Keeps this object alive across scenes, so other canvases can find it with
        // FindAnyObjectByType after a scene change.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        SetVolume();
    }
    public void BugReport()
    {
        Application.OpenURL(bugreportURL);

    }

    /// <summary>
    /// Converts the slider's linear value to decibels with 20·log10. For example, 1 gives 0 dB and
    /// 0.5 gives about -6 dB, written to the mixer's exposed "music" parameter.
    /// </summary>
    public void SetVolume()
    {
        float volume = Musicslider.value;
        mixer.SetFloat("music", Mathf.Log10(volume) * 20);
    }


    public void EnableNotifications()
    {
        notificationOn.SetActive(false);
        notificationOff.SetActive(true);

    }

    public void DisableNotifications()
    {
        notificationOff.SetActive(false);
        notificationOn.SetActive(true);

    }


    public void Enable_SettingCanvas()
    {
        MainCanvas.SetActive(true);
    }

    public void Disable_SettingCanvas()
    {
        MainCanvas.SetActive(false);
    }

}
