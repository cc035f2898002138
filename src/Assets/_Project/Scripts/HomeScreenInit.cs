/*
 * At start, calls FuelCanvasManager(true) when the canvas manager exists with LoadFuel set.
 */
using UnityEngine;

public class HomeScreenInit : MonoBehaviour
{
    void Start()
    {
        Init();
    }

    void Init()
    {
        if(New_CanvasManager.instance != null && New_CanvasManager.instance.LoadFuel)
        {
            New_CanvasManager.instance.FuelCanvasManager(true);
        }
    }
}
