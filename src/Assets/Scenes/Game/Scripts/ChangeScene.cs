/*
 * Plays a video when the scene starts and, after the video finishes, loads the next scene in build
 * order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class ChangeScene : MonoBehaviour
{
    [SerializeField] private VideoPlayer videoplayer;
    Coroutine loadSceneCoroutine;

    void Start()
    {
        if (videoplayer == null)
        {
            videoplayer = GetComponent<VideoPlayer>();
        }

        if (videoplayer != null)
        {
            videoplayer.Play();
        }

        loadSceneCoroutine = StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    {
        yield return new WaitForSeconds(1);
        // The wait before this check gives playback time to begin, because the condition passes as
        // soon as isPlaying is false.
        yield return new WaitUntil(() => !videoplayer.isPlaying);
        yield return new WaitForSeconds(1);
        // Loads buildIndex + 1, so this scene must not be the last one in the build list.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
        StopCoroutine(loadSceneCoroutine);
    }
}
