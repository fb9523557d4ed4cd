// Stand-in for the Android host (Mono.Android): Android.OS.Message, what a Handler queues.
using System;

namespace Android.OS
{
    public sealed class Message : Java.Lang.Object
    {
        internal Action Acao;

        public int What { get; set; }

        public int Arg1 { get; set; }

        public int Arg2 { get; set; }

        public Java.Lang.Object Obj { get; set; }

        public Handler Target { get; set; }
    }
}
