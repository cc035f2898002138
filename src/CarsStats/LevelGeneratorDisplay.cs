/*
 * Holds the latest generation summary from the sibling LevelGenerator for inspector display.
 */
using UnityEngine;

public class LevelGeneratorDisplay : MonoBehaviour
{
    public ReturnableValues returnable;

    public void UpdateButton()
    {

        returnable = GetComponent<LevelGenerator>().GetValuesInReturnablevalues();

    }
}
