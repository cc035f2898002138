/*
 * While the player is inside this trigger, each frame eases Lane1 toward Lane3's height and Lane2
 * toward Lane4's, keeping their x. Leaving the trigger stops them wherever they are.
 */
using UnityEngine;

public class TwoLaneEnter : MonoBehaviour
{
    public GameObject Lane1, Lane2, Lane3, Lane4;
    public int carUpSpeed;
    public bool Flag1;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
       
       if(Flag1==true)
        {
            // The fraction is carUpSpeed times frame time: 2 × 0.02 = 0.04 closes 4% of the gap.
            // The two-argument Vector3 sets z to 0.
            Lane1.transform.position = new Vector3(Lane1.transform.position.x, Mathf.Lerp(Lane1.transform.position.y,Lane3.transform.position.y, carUpSpeed*Time.deltaTime));
            Lane2.transform.position = new Vector3(Lane2.transform.position.x, Mathf.Lerp(Lane2.transform.position.y,Lane4.transform.position.y, carUpSpeed* Time.deltaTime));
        }

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
            Flag1 = true;
        
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
            Flag1 = false;
    }
}
