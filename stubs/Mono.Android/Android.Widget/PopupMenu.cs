// Stand-in for the Android host (Mono.Android): Android.Widget.PopupMenu, a menu shown by a view; it stays on screen
// from Show until an item is chosen (which calls the item click listeners) or it is dismissed.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context _contexto;

        public PopupMenu(Context context, View anchor)
        {
            _contexto = context;
            Menu = new MenuLista(context);
        }

        /// <summary>
        /// The popup menu on screen, null when none is.
        /// </summary>
        public static PopupMenu Aberto { get; private set; }

        public IMenu Menu { get; private set; }

        public MenuInflater MenuInflater { get { return new MenuInflater(_contexto); } }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }
            public IMenuItem Item { get; private set; }
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Show() { Aberto = this; }

        public void Dismiss()
        {
            if (Aberto == this)
                Aberto = null;
        }

        /// <summary>
        /// Chooses an item, as a tap on it does: the menu closes and the listeners are told.
        /// </summary>
        public bool EscolheItem(IMenuItem item)
        {
            Dismiss();
            if (MenuItemClick == null)
                return false;
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick(this, args);
            return args.Handled;
        }
    }
}
