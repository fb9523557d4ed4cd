// Stand-in for the Android host (Mono.Android): Android.Text.Method.IMovementMethod and ScrollingMovementMethod, which
// lets a text view's text scroll (the stand-in shows the whole text anyway).
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
