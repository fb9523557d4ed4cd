// Stand-in for the Android host (Mono.Android): Android.Widget.AbsListView and ListView, a list of the item views
// that its adapter gives, after its header views; PerformItemClick calls the item click listeners. A list with a
// choice mode holds which items are checked.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private readonly SortedSet<int> _marcados = new SortedSet<int>();

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; private set; }
            public ScrollState ScrollState { get; private set; }
        }

        // Nothing scrolls on the stand-in's screen, so nothing raises it.
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public ChoiceMode ChoiceMode { get; set; }

        // Single choice keeps one checked item; without a choice mode nothing is checked.
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None)
                return;
            if (value && ChoiceMode == ChoiceMode.Single)
                _marcados.Clear();
            if (value)
                _marcados.Add(position);
            else
                _marcados.Remove(position);
        }

        public bool IsItemChecked(int position) { return _marcados.Contains(position); }

        // The ids of the checked items: the adapter's when they are stable, else their positions.
        public long[] GetCheckItemIds()
        {
            IListAdapter adapter = Adapter;
            return _marcados.Select(p => adapter != null && adapter.HasStableIds ? adapter.GetItemId(p) : p).ToArray();
        }

        public void InvalidateViews() { Desatualiza(); }
    }

    public class ListView : AbsListView
    {
        private readonly List<View> _cabecalhos = new List<View>();

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int HeaderViewsCount { get { return _cabecalhos.Count; } }

        public void AddHeaderView(View v)
        {
            _cabecalhos.Add(v);
            Desatualiza();
        }

        public void SetSelectionAfterHeaderView() { }

        // The header views come first, as the list's first children.
        public override int ChildCount { get { return _cabecalhos.Count + base.ChildCount; } }

        public override View GetChildAt(int index)
        {
            return index < _cabecalhos.Count ? (index < 0 ? null : _cabecalhos[index]) : base.GetChildAt(index - _cabecalhos.Count);
        }
    }
}
