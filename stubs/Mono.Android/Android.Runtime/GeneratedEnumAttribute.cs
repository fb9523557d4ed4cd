// Stand-in for the Android host (Mono.Android): Android.Runtime.GeneratedEnumAttribute, a plain marker attribute.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
