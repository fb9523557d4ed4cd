// Stand-in for the Android host (Mono.Android): Android.Util.IAttributeSet, the attributes of a view read from its layout.
namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}
