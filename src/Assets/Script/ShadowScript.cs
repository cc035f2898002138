/*
 * Moves a shadow that chases the player and lands a hit from above. After the first enable and a
 * _starttime wait, the shadow eases toward the player each frame. If the player stays in its
 * trigger for TimeToTriggerSuperMan seconds, one hit lands: it stops the car, deals 100 damage,
 * pins supermanAttack beside it, halts the ChildHandler and calls PlayerDeath two seconds later.
 * Once _totalTime elapses, SupermanStop plays the attack, shows smoke and cracks, ends
 * SupermanCollision's attack mode and hides mainSupermanObj.
 */
using System.Collections;

using UnityEngine;

public class ShadowScript : MonoBehaviour
{

    [SerializeField] bool _singleTime=true;
    [SerializeField]bool _startShadowTracing;
    [SerializeField] bool _supermanOnCar;
    [SerializeField] SupermanCollision _supermanMainParent;
    [SerializeField] ChildHandler _childHandler;

    [SerializeField] GameObject Player;
    [SerializeField] SupermanAttack supermanAttack;
    [SerializeField] BoxCollider2D _shadowcollider;
    [SerializeField] GameObject mainSupermanObj;
    [SerializeField] GameObject _smoke;
    [SerializeField] GameObject _roadCrack;
    [Range(0,5)][SerializeField] float _starttime;
    [Range(0,5)][SerializeField] float _lerptime;
    [Range(0,20)][SerializeField] float _totalTime;

    [SerializeField] float TimeToTriggerSuperMan = 2;
    bool SupermanSingletime=true;
    string Superhit = "SupermanHit";

    float _shadowTime;
    float _timer;

    bool singletime = true;
    private void OnEnable()
    {
        // The serialized flag is cleared on the first enable, so later re-enables never schedule
        // tracing again.
        if (_singleTime)
        {
            _singleTime = false;
            Invoke("startShadowTracing", _starttime);
        }
        
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void startShadowTracing()
    {
        _startShadowTracing = true;
    }

    void stopShadowTracing()
    {
        _startShadowTracing =false;
        
    }

    // Update is called once per frame
    void Update()
    {
        _shadowTime += Time.deltaTime;
        
        if (Player == null) 
        {
            Player = GameObject.FindGameObjectWithTag("Player");
        }

        if (Player == null) { return; }

        // StartCoroutine runs SupermanStop up to its first yield at once, which clears singletime
        // in this same frame, so the coroutine starts only once.
        if (_shadowTime>_totalTime && singletime)
        {
            StartCoroutine(SupermanStop());
        }

        if(_startShadowTracing)
        {
            if (!_shadowcollider.enabled)
            {
                _shadowcollider.enabled = true;
                
            }
            // Lerp clamps _lerptime to 0..1, so 0.5 halves the gap each frame (4 units becomes 2),
            // and values of 1 or more snap onto the player. Assigning a Vector2 also sets z to 0.
            transform.position= Vector2.Lerp(transform.position,Player.transform.position, _lerptime);
        }

        if (_supermanOnCar)
        {
            Vector2 s1 = supermanAttack.transform.position;
            // Each frame moves supermanAttack 30% of the way toward a point 1.5 left of and 0.8
            // below the player.
            Vector3 s2 =Player.transform.position + new Vector3(-1.5f, -.8f, 0);
            s1=Vector2.Lerp(s1,s2,0.3f);
            supermanAttack.transform.position = s1;
        }
    }

    IEnumerator SupermanStop()
    {
        singletime = false;
        supermanAttack.AttackSuperman();
       
        yield return new WaitForSeconds(0.3f);
        SupermanHit();
        _startShadowTracing = false;
        _supermanOnCar = false;
        _supermanMainParent.AttackModeOff();
        stopShadowTracing();
       
        yield return new WaitForSeconds(1);
        mainSupermanObj.SetActive(false);
        StopCoroutine(SupermanStop());
    }





    private void OnTriggerStay2D(Collider2D collision)
    {
        
        if (collision.gameObject.CompareTag("Player"))
        {
           
            // Time accumulates only while the player stays inside; OnTriggerExit2D resets it, so
            // contact must be continuous.
            _timer += Time.fixedDeltaTime;

            if (_timer > TimeToTriggerSuperMan)
            {
                Player.GetComponent<Animator>().SetBool(Superhit, true);
                if (SupermanSingletime)
                {
                   
                    supermanAttack.AttackSuperman();
                    Player.GetComponent<PlayerCar>().MaxSpeed = 0;
                    Player.GetComponent<PlayerCar>().TakeDamage(100);
                    _supermanOnCar = true;
                    SupermanSingletime = false;
                    SupermanHit();
                    _childHandler.Movable = false;
                    Invoke("GameOver", 2);
                }
                
            }
                
        }
    }

    void SupermanHit()
    {
        _smoke.SetActive(true);
        _roadCrack.SetActive(true);
    }

    void GameOver()
    {
        Player.GetComponent<PlayerCar>().PlayerDeath();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {

        if (collision.gameObject.CompareTag("Player"))
        {
            _timer = 0;
        }
    }
}
