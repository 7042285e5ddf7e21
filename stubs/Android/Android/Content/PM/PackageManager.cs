// Stands in for Android.Content.PM.PackageManager and PackageInfo: the app's version, read from AndroidManifest.xml.
namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any name gives this app's version; Android throws NameNotFoundException for unknown
        /// packages.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Res.ResourceTable.Manifest;
            var ns = Res.ResourceTable.AndroidNs;
            return new PackageInfo
            {
                VersionCode = (int)manifest.Attribute(ns + "versionCode"),
                VersionName = (string)manifest.Attribute(ns + "versionName"),
            };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode { get; set; }

        public string VersionName { get; set; }
    }

    public enum PackageInfoFlags
    {
    }
}
