// Stand-in for Easy Save 3's ES3Types namespace (the game only names it in a using).
namespace ES3Types
{
    /// <summary>Base of Easy Save's per-type serializers; the game uses none of them.</summary>
    public abstract class ES3Type
    {
    }
}
