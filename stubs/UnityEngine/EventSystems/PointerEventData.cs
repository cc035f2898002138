// Stand-in for UnityEngine.EventSystems' PointerEventData (no event system runs here; the host passes one to the pointer handlers).
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }
}
