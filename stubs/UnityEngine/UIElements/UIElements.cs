// Stand-in for the UnityEngine.UIElements namespace: one tiny type that only lets the game's `using UnityEngine.UIElements;` resolve.
namespace UnityEngine.UIElements
{
    public class VisualElement
    {
    }
}
