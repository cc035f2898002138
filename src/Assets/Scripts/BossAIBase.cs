/*
 * Common boss contract, so triggers can start attacks on any boss subclass.
 */
using UnityEngine;

public abstract class BossAIBase : MonoBehaviour
{  
    public abstract void BossAttackOn();     
    public abstract void RocketDamage();
}
