// Stand-in for the Android host (Mono.Android): Android.Widget.AdapterView, a view whose children are the item
// views that its adapter gives (asked for Count and GetView when they are read after a change).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        private readonly List<View> _itens = new List<View>();
        private bool _desatualizado = true;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        // Calls the item click listeners, as a tap on the item does; with none, the tap goes to the item
        // view's own click listener, if it has one (false when neither).
        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
                return view != null && view.PerformClick();
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal bool TemItemSelected { get { return ItemSelected != null; } }

        // Calls the item selected listeners, as choosing an item does.
        internal void ItemFoiSelecionado(int position)
        {
            if (ItemSelected != null)
                ItemSelected(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position));
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        // Calls the long click listeners, as a long press on the item does; when none handled it, a list registered
        // for a context menu opens it for the item. False when nothing happened.
        public bool PerformItemLongClick(View view, int position, long id)
        {
            if (ItemLongClick != null)
            {
                var args = new ItemLongClickEventArgs(true, this, view, position, id);
                ItemLongClick(this, args);
                if (args.Handled)
                    return true;
            }
            return AtividadeMenuContexto != null && AtividadeMenuContexto.AbreMenuContexto(this, new AdapterContextMenuInfo(view, position, id));
        }

        internal abstract IAdapter AdapterAtual { get; }

        // The adapter's item count.
        public int Count { get { return AdapterAtual == null ? 0 : AdapterAtual.Count; } }

        // A new adapter builds its own item views: the ones kept for reuse are dropped, as setAdapter does.
        internal void TrocaAdapter(IAdapter antigo, IAdapter novo)
        {
            if (!ReferenceEquals(antigo, novo))
                _itens.Clear();
            if (antigo is BaseAdapter)
                ((BaseAdapter)antigo).DadosMudaram -= Desatualiza;
            if (novo is BaseAdapter)
                ((BaseAdapter)novo).DadosMudaram += Desatualiza;
            Desatualiza();
        }

        internal void Desatualiza() { _desatualizado = true; }

        // Builds the item views again when the adapter changed, handing the old views back to be reused.
        private void Atualiza()
        {
            if (!_desatualizado)
                return;
            _desatualizado = false;
            IAdapter adapter = AdapterAtual;
            int quantidade = adapter == null ? 0 : adapter.Count;
            for (int i = 0; i < quantidade; i++)
            {
                View view = adapter.GetView(i, i < _itens.Count ? _itens[i] : null, this);
                if (i < _itens.Count)
                    _itens[i] = view;
                else
                    _itens.Add(view);
            }
            _itens.RemoveRange(quantidade, _itens.Count - quantidade);
        }

        public override int ChildCount
        {
            get
            {
                Atualiza();
                return _itens.Count;
            }
        }

        public override View GetChildAt(int index)
        {
            Atualiza();
            return index >= 0 && index < _itens.Count ? _itens[index] : null;
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : IAdapter
    {
        private T _adapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override IAdapter AdapterAtual { get { return _adapter; } }

        public virtual T Adapter
        {
            get { return _adapter; }
            set
            {
                TrocaAdapter(_adapter, value);
                _adapter = value;
            }
        }
    }
}
