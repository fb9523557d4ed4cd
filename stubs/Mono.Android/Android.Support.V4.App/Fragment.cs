// Stand-in for the Android support library (Xamarin.Android.Support.v4): Android.Support.V4.App.Fragment, a piece of
// screen that an activity holds in one of its views.
namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        /// <summary>
        /// The id of the view that holds it, while it is added.
        /// </summary>
        public int ContainerId { get; internal set; }
    }
}
