// The bulldozer on the road (AlertInfo: "Avoid Crashing into the bulldozer"): traffic that NPCEnabler wakes when a car
// comes near, driving in its lane and stopped when hit as an NPCCar.
public class Bulldozer : NPCCar
{
}
