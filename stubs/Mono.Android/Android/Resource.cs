// Stand-in for the Android host (Mono.Android): Android.Resource, the platform's own resource ids (values as on Android).
// The platform layouts named here are built by LayoutInflater; layouts name the ids as @android:id/<name>.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
            public const int StateSelected = 16842913;
            public const int StateWindowFocused = 16842909;
        }

        public sealed class Color
        {
            public const int White = 17170443;
        }

        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Empty = 16908292;
            public const int List = 16908298;
            public const int TabContent = 16908305;
            public const int TabHost = 16908306;
            public const int Tabs = 16908307;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}
