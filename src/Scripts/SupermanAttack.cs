using UnityEngine;

public class SupermanAttack : MonoBehaviour
{
    Animator animator;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void AttackSuperman()
    {
        // Start must have run first so that animator is assigned.
        animator.SetTrigger("A");
    }
}
