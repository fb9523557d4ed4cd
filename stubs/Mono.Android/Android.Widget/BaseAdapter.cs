// Stand-in for the Android host (Mono.Android): Android.Widget.BaseAdapter; the lists and spinners that show it
// ask it for Count and GetView again after NotifyDataSetChanged.
using System;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action DadosMudaram;

        protected BaseAdapter() { }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public virtual bool HasStableIds { get { return false; } }

        public virtual bool IsEmpty { get { return Count == 0; } }

        public virtual bool AreAllItemsEnabled() { return true; }

        public virtual bool IsEnabled(int position) { return true; }

        public virtual void NotifyDataSetChanged()
        {
            if (DadosMudaram != null)
                DadosMudaram();
        }

        public virtual void NotifyDataSetInvalidated()
        {
            // Android tells its observers the data is invalid, a separate signal, while here it is
            // the same as a change.
            NotifyDataSetChanged();
        }
    }
}
