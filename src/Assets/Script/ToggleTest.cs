/*
 * Each press of the T key flips epicReward between active and inactive and logs the new state.
 */
using UnityEngine;

public class ToggleTest : MonoBehaviour
{
    public GameObject epicReward;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            epicReward.SetActive(!epicReward.activeSelf);
            Debug.Log($"Epic reward active state: {epicReward.activeSelf}");
        }
    }
}
