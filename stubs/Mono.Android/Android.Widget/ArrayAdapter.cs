// Stand-in for the Android host (Mono.Android): Android.Widget.ArrayAdapter, an adapter over a list of items,
// each shown by default as its text in the item layout (in the layout's text view of the id given, or the layout
// itself when no id is given); a spinner's open list uses the drop down layout when one is set.
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _contexto;
        private readonly int _recurso;
        private readonly int _idTexto;
        private int _recursoLista;
        internal readonly List<object> Itens = new List<object>();

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, textViewResourceId, 0) { }

        public ArrayAdapter(Context context, int resource, int textViewResourceId)
        {
            _contexto = context;
            _recurso = _recursoLista = resource;
            _idTexto = textViewResourceId;
        }

        public Context Context { get { return _contexto; } }

        public override int Count { get { return Itens.Count; } }

        public override Java.Lang.Object GetItem(int position)
        {
            return Itens[position] as Java.Lang.Object ?? new Java.Lang.String(Itens[position].ToString());
        }

        public override long GetItemId(int position) { return position; }

        public void SetDropDownViewResource(int resource) { _recursoLista = resource; }

        public void Clear()
        {
            Itens.Clear();
            NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return CriaView(_recurso, position, convertView, parent);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return CriaView(_recursoLista, position, convertView, parent);
        }

        private View CriaView(int recurso, int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(_contexto).Inflate(recurso, parent, false);
            // A layout that is not a text view throws InvalidCastException here, where Android
            // throws IllegalStateException.
            TextView texto = _idTexto == 0 ? (TextView)view : view.FindViewById<TextView>(_idTexto);
            texto.Text = Itens[position].ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, textViewResourceId, 0, objects) { }

        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : this(context, textViewResourceId, 0, objects) { }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId)
        {
            // The items are copied here, so later changes to the caller's list don't show, unlike
            // Android, which keeps the list it was given.
            foreach (T item in objects)
                Itens.Add(item);
        }

        public void Add(T @object)
        {
            Itens.Add(@object);
            NotifyDataSetChanged();
        }

        public void Remove(T @object)
        {
            Itens.Remove(@object);
            NotifyDataSetChanged();
        }

        public new T GetItem(int position) { return (T)Itens[position]; }
    }
}
