// Stand-in for the Android host (Mono.Android): Android.Views.GestureDetector, which tells its listener the gestures
// made of the touches it is given: a touch that starts a gesture is a press (OnDown), and the touch that follows it
// ends the gesture as a fling from the first point to the second.
namespace Android.Views
{
    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        private readonly IOnGestureListener _ouvinte;
        private MotionEvent _inicio;

        public GestureDetector(Android.Content.Context context, IOnGestureListener listener) { _ouvinte = listener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            if (_inicio == null)
            {
                _inicio = e;
                return _ouvinte.OnDown(e);
            }
            MotionEvent inicio = _inicio;
            _inicio = null;
            return _ouvinte.OnFling(inicio, e, 0, 0);
        }
    }
}
