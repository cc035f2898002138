/*
 * Drives race progress UI by dividing each car's x position by the finish line's x. Start caches
 * the finish distance, the bar image and this object's Slider. It then starts a coroutine that
 * waits two seconds before finding the Player car, the Enemy cars and the other Sliders. Until
 * that finishes Car is null, and Update does nothing. After that, every frame sets the player's
 * fill and slider and each AI slider from x / maxDistance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [SerializeField]
    GameObject Car;
    [SerializeField]
    GameObject finishLine;
    [SerializeField]
    GameObject[] AiCar;
    [SerializeField]
    Slider[] Aiprogressbar;

    [SerializeField]
    Image progressbar;
    Slider progressbarSlider;

    private float maxDistance;

    void Start()
    {
        progressbar = GetComponentInChildren<Image>();
        progressbarSlider = GetComponent<Slider>();
        if (finishLine == null)
        {
            // With no finish line assigned, the first FinishLine component found in the scene
            // supplies it.
            finishLine = FindObjectOfType<FinishLine>().gameObject;
        }
        // Progress is read as a fraction of this x, so a car at x 150 with the finish at 300 shows
        // 0.5. This assumes the track runs toward positive x from near zero.
        maxDistance = finishLine.transform.position.x;

        
        StartCoroutine(FindPlayerCar());
    }

    private void Update()
    {
        if (Car != null)
        {
            // Once the fill reaches 1 it is no longer written, so the bar stays full after the
            // player finishes.
            if (progressbar.fillAmount < 1)
            {
                progressbar.fillAmount = Car.transform.position.x / maxDistance;
            }
            for (int i = 0; i < AiCar.Length; i++)
            {
                if (progressbar.fillAmount < 1)
                {
                    Aiprogressbar[i].value = AiCar[i].transform.position.x / maxDistance;
                }
            }
            if (progressbarSlider.value < 1)
            {
                progressbarSlider.value = Car.transform.position.x / maxDistance;
            }

            for (int i = 0; i < AiCar.Length; i++)
            {
                if (Aiprogressbar != null)
                {
                    Aiprogressbar[i].value = AiCar[i].transform.position.x / maxDistance;
                }
            }

        }
    }

    IEnumerator FindPlayerCar()
    {
        yield return new WaitForSeconds(2f);
        Car = GameObject.FindGameObjectWithTag("Player");
        AiCar = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject aiCar in AiCar)
        {
            // AI sliders are every scene Slider except this object's own. Update pairs them with
            // Enemy cars by index, so the ith Enemy found drives the ith slider.
            Aiprogressbar = System.Array.FindAll(FindObjectsOfType<Slider>(), slider => slider != progressbarSlider);
        }
    }
}
