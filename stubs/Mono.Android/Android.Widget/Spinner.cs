// Stand-in for the Android host (Mono.Android): Android.Widget.AbsSpinner and Spinner, a list with one selected item.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        private int _posicao = InvalidPosition, _verificada = InvalidPosition;

        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override ISpinnerAdapter Adapter
        {
            get { return base.Adapter; }
            set
            {
                base.Adapter = value;
                _posicao = _verificada = InvalidPosition;
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(VerificaSelecao);
            }
        }

        // A spinner with items always has one selected: the first, unless one was set; after
        // the items shrink, the last.
        public int SelectedItemPosition
        {
            get
            {
                int quantidade = Adapter == null ? 0 : Adapter.Count;
                if (quantidade == 0)
                    return InvalidPosition;
                if (_posicao == InvalidPosition)
                    return 0;
                return Math.Min(_posicao, quantidade - 1);
            }
        }

        public Android.Views.View SelectedView { get { return GetChildAt(SelectedItemPosition); } }

        // As on Android, the two-argument SetSelection checks the selection at once, the one-argument one (like a new
        // adapter) at the next layout, here when the UI queue is drained.
        public virtual void SetSelection(int position, bool animate)
        {
            _posicao = position;
            VerificaSelecao();
        }

        public void SetSelection(int position)
        {
            _posicao = position;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(VerificaSelecao);
        }

        // As on Android (checkSelectionChanged): a selected position that differs from the last one checked becomes
        // the one checked, whether or not a listener is attached; only with a listener attached then is a report
        // posted to the UI queue, which hands the listeners the item selected when it runs.
        private void VerificaSelecao()
        {
            int posicao = SelectedItemPosition;
            if (posicao == _verificada)
                return;
            _verificada = posicao;
            if (TemItemSelected)
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(delegate
                {
                    if (SelectedItemPosition != InvalidPosition)
                        ItemFoiSelecionado(SelectedItemPosition);
                });
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        // As on Android, android:entries="@array/name" of the layout gives the spinner an adapter of that array's texts.
        public Spinner(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            string itens = attrs == null ? null : attrs.GetAttributeValue(Android.Views.LayoutInflater.NsAndroid, "entries");
            if (itens != null && itens.StartsWith("@array/"))
                Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem,
                    context.Resources.GetStringArray(ResourceIdManager.IdDoNome("Array", itens.Substring("@array/".Length))));
        }
        public Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
