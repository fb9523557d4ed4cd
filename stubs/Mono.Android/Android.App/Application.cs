// Stand-in for the Android host (Mono.Android): Android.App.Application, the app's own context, created once at start.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        public Application() { }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base() { }

        public virtual void OnCreate() { }
    }
}
