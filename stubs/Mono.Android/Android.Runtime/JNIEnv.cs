// Stand-in for the Android host (Mono.Android): Android.Runtime.JNIEnv and JValue, the calls into the Java VM. There is
// no Java VM here, so no Java method is ever found.
using System;

namespace Android.Runtime
{
    public static class JNIEnv
    {
        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            throw new Java.Lang.NoSuchMethodError("no method " + name + signature + ": there is no Java VM");
        }

        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
        {
            throw new Java.Lang.NoSuchMethodError("no Java VM");
        }
    }

    public struct JValue
    {
        private readonly long _valor;

        public JValue(int value) { _valor = value; }
    }
}
