// Stand-in for the Android host (Mono.Android): Android.Views.View, a widget held in memory: id, visibility,
// enabled state, tag and listeners; PerformClick calls the listeners.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public class View : Java.Lang.Object
    {
        internal ViewGroup Pai;

        public View(Context context) { Context = context; Enabled = true; }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        // The id, visibility and enabled state come from the layout's attributes.
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
        {
            if (attrs == null)
                return;
            string id = attrs.GetAttributeValue(LayoutInflater.NsAndroid, "id");
            if (id != null)
                Id = Android.Runtime.ResourceIdManager.IdDoNome("Id", id.Substring(id.IndexOf('/') + 1));
            switch (attrs.GetAttributeValue(LayoutInflater.NsAndroid, "visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            if (attrs.GetAttributeValue(LayoutInflater.NsAndroid, "enabled") == "false")
                Enabled = false;
        }

        public View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Enabled = true; }

        public Context Context { get; private set; }

        public virtual int Id { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool DuplicateParentStateEnabled { get; set; }

        // No window manager here hands out window tokens.
        public Android.OS.IBinder WindowToken { get { return null; } }

        private Color _corFundo;
        private int _recursoFundo;

        public event EventHandler Click;

        // Calls the click listeners, as a tap does; false when there is none.
        public virtual bool PerformClick()
        {
            if (Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public virtual View FindViewById(int id)
        {
            return Id == id ? this : null;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public virtual void SetBackgroundColor(Color color) { _corFundo = color; }

        public void SetBackgroundResource(int resid) { _recursoFundo = resid; }

        public void RefreshDrawableState() { }

        public int MinimumWidth { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        private int[] _margemInterna = new int[4];

        public void SetPadding(int left, int top, int right, int bottom) { _margemInterna = new[] { left, top, right, bottom }; }

        public void SetMinimumWidth(int minWidth) { MinimumWidth = minWidth; }
    }
}
