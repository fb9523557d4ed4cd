// Stand-in for the Android host (Mono.Android): Android.Views.MotionEvent, a touch at a point of the screen.
namespace Android.Views
{
    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(float rawX, float rawY)
        {
            RawX = rawX;
            RawY = rawY;
        }

        public float RawX { get; private set; }
        public float RawY { get; private set; }
    }
}
