// Stand-in for the Android host (Mono.Android): Android.Text.InputTypes, the kinds of keyboard input.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4
    }
}
