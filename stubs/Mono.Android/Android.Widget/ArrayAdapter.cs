// Stand-in for the Android host (Mono.Android): Android.Widget.ArrayAdapter, an adapter over a list of items,
// each shown by default as its text in the item layout.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _contexto;
        private readonly int _recurso;
        internal readonly List<object> Itens = new List<object>();

        public ArrayAdapter(Context context, int textViewResourceId)
        {
            _contexto = context;
            _recurso = textViewResourceId;
        }

        public Context Context { get { return _contexto; } }

        public override int Count { get { return Itens.Count; } }

        public override Java.Lang.Object GetItem(int position)
        {
            return Itens[position] as Java.Lang.Object ?? new Java.Lang.String(Itens[position].ToString());
        }

        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(_contexto).Inflate(_recurso, parent, false);
            ((TextView)view).Text = Itens[position].ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }

        public void Add(T @object)
        {
            Itens.Add(@object);
            NotifyDataSetChanged();
        }

        public new T GetItem(int position) { return (T)Itens[position]; }
    }
}
