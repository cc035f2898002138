// Stand-in for the UnityEngine.SocialPlatforms.Impl namespace: one tiny type that only lets the game's `using` resolve.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser
    {
    }
}
