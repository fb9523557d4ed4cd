// Stand-in for the Android support library (Xamarin.Android.Support.v4): Android.Support.V4.App.FragmentManager, the
// fragments an activity holds.
using System.Collections.Generic;

namespace Android.Support.V4.App
{
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        /// <summary>
        /// The fragments added, in order.
        /// </summary>
        public IList<Fragment> Fragmentos { get { return Fragments.AsReadOnly(); } }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }
    }
}
