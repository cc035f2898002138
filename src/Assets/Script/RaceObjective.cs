/*
 * A component with empty Start and Update, so adding it changes nothing.
 */
using UnityEngine;

public class RaceObjective : MonoBehaviour
{ 
    void Start()
    {
        
    }
  
    void Update()
    {
        
    }
}
