// Stands in for Android.Content.Res.Resources: the app's values (strings, colors) by resource id.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public string GetString(int id)
        {
            return ResourceTable.Value("string", id).Value;
        }

        public class NotFoundException : System.Exception
        {
            public NotFoundException(string name) : base("Resource not found: " + name)
            {
            }
        }
    }
}
