// Stand-in for the Android host (Mono.Android): Android.OS.Handler, which queues messages and actions on a looper's
// queue and handles them when that queue is drained.
using System;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        // A thread without a looper of its own posts to the UI thread's.
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { _looper = looper; }

        public Looper Looper { get { return _looper; } }

        public virtual void HandleMessage(Message msg) { }

        public virtual void DispatchMessage(Message msg)
        {
            if (msg.Acao != null)
                msg.Acao();
            else
                HandleMessage(msg);
        }

        public bool SendMessage(Message msg)
        {
            return SendMessageDelayed(msg, 0);
        }

        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            msg.Target = this;
            _looper.Enfileira(this, msg, delayMillis);
            return true;
        }

        public bool Post(Action action)
        {
            return PostDelayed(action, 0);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            return SendMessageDelayed(new Message { Acao = action }, delayMillis);
        }
    }
}
