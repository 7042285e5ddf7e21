// Stands in for Android.Content.Res.Resources: the app's values (strings, colors) by resource id.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public string GetString(int id)
        {
            return ResourceTable.Value("string", id).Value;
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            try
            {
                // Ignores defPackage, and unlike Android takes no "package:type/entry" form in
                // name.
                return ResourceTable.Id(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name);
            }
            catch (NotFoundException)
            {
                return 0;
            }
        }

        public class NotFoundException : System.Exception
        {
            public NotFoundException(string name) : base("Resource not found: " + name)
            {
            }
        }
    }
}
