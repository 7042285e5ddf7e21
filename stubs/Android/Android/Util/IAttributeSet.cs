// Stands in for Android.Util.IAttributeSet: the attributes a layout gives a view it creates.
namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}
