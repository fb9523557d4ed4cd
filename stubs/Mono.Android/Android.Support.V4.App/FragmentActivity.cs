// Stand-in for the Android support library (Xamarin.Android.Support.v4): Android.Support.V4.App.FragmentActivity, an
// activity that holds fragments.
namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _fragmentManager;

        public FragmentManager SupportFragmentManager
        {
            get
            {
                if (_fragmentManager == null)
                    _fragmentManager = new FragmentManager();
                return _fragmentManager;
            }
        }
    }
}
