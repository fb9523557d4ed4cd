// Stand-in for the Android support library (Xamarin.Android.Support.v4): Android.Support.V4.App.FragmentTransaction;
// the adds and removes take effect on Commit.
using System;
using System.Collections.Generic;

namespace Android.Support.V4.App
{
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _passos = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            _passos.Add(delegate { fragment.ContainerId = containerViewId; _manager.Fragments.Add(fragment); });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _passos.Add(delegate { _manager.Fragments.Remove(fragment); fragment.ContainerId = 0; });
            return this;
        }

        /// <summary>
        /// Runs at once and returns 0; the support library schedules the steps and returns a
        /// negative id.
        /// </summary>
        public int Commit()
        {
            foreach (Action passo in _passos)
                passo();
            _passos.Clear();
            return 0;
        }
    }
}
