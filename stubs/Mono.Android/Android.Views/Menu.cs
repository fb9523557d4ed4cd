// Stand-in for the Android host (Mono.Android): Android.Views.IMenu, IMenuItem and MenuInflater; a menu holds its
// items, read from the menu file of its id (menu/<name of the Resource.Menu constant>.xml).
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public interface IMenu
    {
        bool HasVisibleItems { get; }
        int Size();
        IMenuItem GetItem(int index);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        bool IsVisible { get; }
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _itens = new List<MenuItem>();

        internal Menu(Context contexto) { }

        public bool HasVisibleItems { get { return _itens.Exists(i => i.IsVisible); } }

        internal void Adiciona(MenuItem item) { _itens.Add(item); }

        public int Size() { return _itens.Count; }

        public IMenuItem GetItem(int index) { return _itens[index]; }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int id, string titulo, bool visivel)
        {
            ItemId = id;
            Title = titulo;
            IsVisible = visivel;
        }

        public int ItemId { get; private set; }

        public string Title { get; private set; }

        public bool IsVisible { get; private set; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _contexto;

        public MenuInflater(Context context) { _contexto = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            string nome = ResourceIdManager.NomeDoId("Menu", menuRes);
            string arquivo = nome == null ? null : Path.Combine(ResourceIdManager.PastaRecursos, "menu", nome + ".xml");
            if (arquivo == null || !File.Exists(arquivo))
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + menuRes.ToString("x"));
            XNamespace android = LayoutInflater.NsAndroid;
            foreach (XElement item in XDocument.Load(arquivo).Root.Descendants("item"))
            {
                string id = (string)item.Attribute(android + "id");
                ((Menu)menu).Adiciona(new MenuItem(id == null ? 0 : ResourceIdManager.IdDoNome("Id", id.Substring(id.IndexOf('/') + 1)),
                    ResourceIdManager.Texto((string)item.Attribute(android + "title")), (string)item.Attribute(android + "visible") != "false"));
            }
        }
    }
}
