/*
 * Plays the named animator state from both OnEnable and Start, so each activation restarts the
 * effect.
 */
using UnityEngine;

public class EnableAnimations : MonoBehaviour
{
    [SerializeField]
    private string animationName;
    [SerializeField]
    private Animator animator;

    private void OnEnable()
    {
        Init();
    }

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        animator.Play(animationName);
    }
}
