// Stand-in for the Android host (Mono.Android): the adapter interfaces IAdapter, IListAdapter and ISpinnerAdapter.
using System;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IDisposable
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }
}
