// Stand-in for the Android host (Mono.Android): Android.Resource, the platform's own resource ids (values as on Android).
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
    }
}
