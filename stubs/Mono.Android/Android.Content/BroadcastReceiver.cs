// Stand-in for the Android host (Mono.Android): Android.Content.BroadcastReceiver and IntentFilter; a receiver
// registered with a context for the actions of a filter.
namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { Acao = action; }

        public string Acao { get; private set; }
    }
}
