// The health pickup on the road (the Ambulance) that NPCEnabler wakes when a car comes near: CarHealth's healing
// under the name the level's objects carry. Until woken it has not looked for the cars, so it heals no one.
public class HealthPickup : CarHealth
{
}
