// Stands in for Android.Resource: the platform's own ids and layouts the app names (values as on Android).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 0x0102002c;
            public const int Text1 = 0x01020014;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
            public const int Message = 0x0102000b;
        }

        public sealed class Layout
        {
            public const int SimpleDropDownItem1Line = 0x0109000a;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}
