/*
 * Plays an intro video from videourl on the first launch, then loads the next scene through the
 * UIManager when playback reaches its end. A stored "IntroPlayed" flag makes later launches hide
 * the video objects and move straight on. Playback is asynchronous: Prepare starts loading, and
 * the prepareCompleted callback plays the video and shows the skip button five seconds later.
 * OnDestroy removes both callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoManager : MonoBehaviour
{
    public string videourl = "";
    public string videoName;
    [SerializeField]
    private VideoPlayer videoPlayer;
    public Button skipButton;
    public GameObject rawImage;
    [SerializeField]
    private UIManager uiManager;

    private const float skipButtonDelay = 5f;

    void Awake()
    {
        // TryGetComponent overwrites the serialized reference with this object's VideoPlayer. If
        // there is none, the field becomes null and Start skips playback.
        if (!TryGetComponent(out videoPlayer))
        {
            Debug.LogError("VideoPlayer component is missing.");
        }
    }

    private void Start()
    {
        if (PlayerPrefs.GetInt("IntroPlayed", 0) > 0)
        {
            rawImage.SetActive(false);
            videoPlayer.gameObject.SetActive(false);
            uiManager?.LoadNextScene();  
            return;
        }
        else
        {
            // The flag is saved before playback starts, so an intro that is quit partway still
            // counts as played.
            PlayerPrefs.SetInt("IntroPlayed", 1);
        }

        if (videoPlayer != null)
        {
            videoPlayer.loopPointReached += OnVideoFinished;  
            PlayVideo();  
        }
    }

    void PlayVideo()
    {
        if (videoPlayer)
        {
            videoPlayer.url = videourl;  
            videoPlayer.Prepare();
            videoPlayer.prepareCompleted += OnVideoPrepared;  
        }
    }

    void OnVideoPrepared(VideoPlayer source)
    {
        videoPlayer.Play(); 
        StartCoroutine(EnableSkipButtonAfterTime(skipButtonDelay));  
    }

    void OnVideoFinished(VideoPlayer source)
    {
        videoPlayer.gameObject.SetActive(false);
        rawImage.SetActive(false);
        // The null-conditional call means that, with no UIManager assigned, the video simply hides
        // and no scene loads.
        uiManager?.LoadNextScene();  
    }

    IEnumerator EnableSkipButtonAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        skipButton.gameObject.SetActive(true); 
    }

    void OnDestroy()
    {
        if (videoPlayer != null)
        {
            videoPlayer.loopPointReached -= OnVideoFinished;  
            videoPlayer.prepareCompleted -= OnVideoPrepared;  
        }
    }
}
