/*
 * Cycles which car object is active, wrapping at both ends, and on StartGame saves the index under
 * selectedCar for LoadPlayerCar to read.
 */
using UnityEngine;

public class N_CarSelection : MonoBehaviour
{
    public GameObject[] cars;

    private int selectedCar;

    private void Start()
    {
        selectedCar = PlayerPrefs.GetInt("selectedCar", 0);
    }

    public void NextCar()
    {
        cars[selectedCar].SetActive(false);
        // The modulo wraps forward; e.g. with 3 cars, index 2 becomes 0.
        selectedCar = (selectedCar + 1) % cars.Length;
        cars[selectedCar].SetActive(true);
    }

    public void PreviousCar()
    {
        cars[selectedCar].SetActive(false);
        selectedCar--;

        if (selectedCar < 0)
        {
            // Adding the length turns -1 into the last index.
            selectedCar += cars.Length;
        }
        cars[selectedCar].SetActive(true);

    }

    public void StartGame()
    {
        PlayerPrefs.SetInt("selectedCar", selectedCar);
    }

}
