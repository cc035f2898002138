// The City ending's Superman as ShadowMovement knows him: the SupermanLevelEnder chase (ShadowTracer's name for the same piece)
// with the attack flag the shadow sets while the player is under it, and isMoving to stop his chase once he hits the car.
public class CityDayLevelEndAnimation : SupermanLevelEnder
{
    public bool AttackFlag;

    public bool isMoving
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
