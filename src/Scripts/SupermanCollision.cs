/*
 * When the player enters this trigger, this crossfades to "RoadCrash", remembers the player and
 * disables its own BoxCollider2D so the entry fires once. While attack mode is on, each frame
 * keeps this object at the player's x plus _offset, with its own y. _offset grows toward 5, and
 * the shadow appears once it passes -7. AnimationOver activates SupermanChild and the shadow after
 * _delay seconds.
 */
using System.Collections;
using UnityEngine;

public class SupermanCollision : MonoBehaviour
{
    [SerializeField] GameObject SupermanChild;
    [SerializeField] GameObject _shadow;
    Animator _animator;
    GameObject _player;

    [Range(0,5)][SerializeField] float _delay;
    [Range(-20f,0)][SerializeField] float _offset;
    [Range(0,.5f)][SerializeField] float Curvval;
    [SerializeField] bool AttackModeon;
    [SerializeField] AnimationCurve smoothnessCurve;
    void Start()
    {
        _animator = GetComponent<Animator>();
        _animator.Play("Idle");
    }

    // Update is called once per frame
    void Update()
    {
        if(_player==null) {return; }
      
            if (AttackModeon)
            {
                Vector2 t = new Vector2(_player.transform.position.x + _offset, transform.position.y);
                transform.position = t;

                if (_offset > -7 && !_shadow.activeInHierarchy)
                    _shadow.SetActive(true);

                if (_offset < -5.1)
                {
                    // Each frame moves _offset toward 5 by a fixed fraction, smoothnessCurve at
                    // Curvval. With 0.1, -20 becomes -17.5, then -15.25, and growth stops at -5.1
                    // or more.
                    _offset = Mathf.Lerp(_offset, 5, smoothnessCurve.Evaluate(Curvval));
                }
            }
        
    }

    public void AnimationOver()
    {
        StartCoroutine(StartSuperAttack());
    }

    public void AttackModeOn()
    {
        AttackModeon = true;
    }

    public void AttackModeOff()
    {
        AttackModeon = false;
    }

    IEnumerator StartSuperAttack()
    {
        yield return new WaitForSeconds(_delay);
        SupermanChild.SetActive(true);
        _shadow.SetActive(true);
        StopCoroutine(StartSuperAttack());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            _animator.CrossFade("RoadCrash", 0.1f, 0);
            _player = collision.gameObject;
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }



}
