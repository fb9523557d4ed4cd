// Stand-in for the Android host (Mono.Android): Android.Views.IMenu, IMenuItem, IContextMenu, Menu and MenuInflater;
// a menu holds its items, added by the code or read from the menu file of its id (menu/<name of the Resource.Menu
// constant>.xml), in the order they ask for.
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
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem FindItem(int id);
        void RemoveItem(int id);
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        bool IsVisible { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public static class Menu
    {
        public const int None = 0;
        public const int First = 1;
    }

    internal class MenuLista : Java.Lang.Object, IContextMenu
    {
        private readonly Context _contexto;
        private readonly List<MenuItem> _itens = new List<MenuItem>();
        private readonly IContextMenuContextMenuInfo _info;

        internal MenuLista(Context contexto) : this(contexto, null) { }

        // A context menu tells its items which view (or list item) it was opened for.
        internal MenuLista(Context contexto, IContextMenuContextMenuInfo info)
        {
            _contexto = contexto;
            _info = info;
        }

        public string Titulo { get; private set; }

        public bool HasVisibleItems { get { return _itens.Exists(i => i.IsVisible); } }

        public int Size() { return _itens.Count; }

        public IMenuItem GetItem(int index) { return _itens[index]; }

        public IMenuItem Add(string title) { return Add(0, 0, 0, title); }

        // The item goes after the items of the same or a lower order.
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The group id is dropped, while Android keeps it on the item.
            var item = new MenuItem(itemId, order, title, true, _info);
            int i = _itens.FindIndex(x => x.Ordem > order);
            _itens.Insert(i < 0 ? _itens.Count : i, item);
            return item;
        }

        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) { return Add(groupId, itemId, order, _contexto.GetString(titleRes)); }

        public IMenuItem FindItem(int id) { return _itens.Find(i => i.ItemId == id); }

        /// <summary>
        /// Removes every item with that id, while Android removes only the first.
        /// </summary>
        public void RemoveItem(int id) { _itens.RemoveAll(i => i.ItemId == id); }

        public void Clear() { _itens.Clear(); }

        public IContextMenu SetHeaderTitle(string title)
        {
            Titulo = title;
            return this;
        }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int id, int ordem, string titulo, bool visivel, IContextMenuContextMenuInfo info)
        {
            ItemId = id;
            Ordem = ordem;
            Title = titulo;
            IsVisible = visivel;
            MenuInfo = info;
        }

        internal int Ordem { get; private set; }

        public int ItemId { get; private set; }

        public string Title { get; private set; }

        public bool IsVisible { get; private set; }

        public IContextMenuContextMenuInfo MenuInfo { get; private set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }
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
            // Items inside a submenu or a group are added flat to this menu and no submenu is
            // built, while Android builds the submenu and applies the group's attributes.
            foreach (XElement item in XDocument.Load(arquivo).Root.Descendants("item"))
            {
                string id = (string)item.Attribute(android + "id");
                string ordem = (string)item.Attribute(android + "orderInCategory");
                // The group is always 0 and menuCategory is not read, so the order comes from
                // orderInCategory alone, while Android combines the two.
                menu.Add(0, id == null ? 0 : ResourceIdManager.IdDoNome("Id", id.Substring(id.IndexOf('/') + 1)), ordem == null ? 0 : int.Parse(ordem),
                    ResourceIdManager.Texto((string)item.Attribute(android + "title"))).SetVisible((string)item.Attribute(android + "visible") != "false");
            }
        }
    }
}
