// Stands in for Android.App.ActivityAttribute (Xamarin's [Activity]) and the enums its properties take.
using System;

namespace Android.App
{
    /// <summary>
    /// Lacks Xamarin's other [Activity] properties, such as Name and Exported.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }
}
