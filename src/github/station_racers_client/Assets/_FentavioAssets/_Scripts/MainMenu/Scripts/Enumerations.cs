using UnityEngine;

public class Enumerations : MonoBehaviour
{

}
