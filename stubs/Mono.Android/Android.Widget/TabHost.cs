// Stand-in for the Android host (Mono.Android): Android.Widget.TabHost, which holds its tabs (tag, label and content
// view) and the current one: only the current tab's content is visible, and changing it tells the listeners.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TabHost : FrameLayout
    {
        private readonly List<TabSpec> _abas = new List<TabSpec>();
        private int _atual = -1;

        public TabHost(Context context) : base(context) { }
        public TabHost(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TabHost(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class TabChangeEventArgs : EventArgs
        {
            public TabChangeEventArgs(string tabId) { TabId = tabId; }

            public string TabId { get; private set; }
        }

        public class TabSpec : Java.Lang.Object
        {
            internal TabSpec(TabHost host, string tag)
            {
                Host = host;
                Tag = tag;
            }

            internal TabHost Host { get; private set; }

            public string Tag { get; private set; }

            internal View Indicador { get; private set; }

            internal View Conteudo { get; private set; }

            // The indicator is a view showing the label.
            public TabSpec SetIndicator(string label)
            {
                Indicador = new TextView(Host.Context) { Text = label };
                return this;
            }

            // The content is the view of that id inside the TabHost.
            public TabSpec SetContent(int viewId)
            {
                Conteudo = Host.FindViewById(viewId);
                if (Conteudo == null)
                    throw new Java.Lang.RuntimeException("Could not create tab content because could not find view with id " + viewId);
                return this;
            }
        }

        public event EventHandler<TabChangeEventArgs> TabChanged;

        // The tab widget and content frame come from the layout here.
        public void Setup() { }

        public TabSpec NewTabSpec(string tag) { return new TabSpec(this, tag); }

        // The first tab added becomes the current one. The indicators stand in a row before the contents, and tapping
        // one makes its tab the current one.
        public void AddTab(TabSpec tabSpec)
        {
            if (tabSpec.Conteudo == null)
                throw new Java.Lang.IllegalArgumentException("you must specify a way to create the tab content");
            tabSpec.Conteudo.Visibility = ViewStates.Gone;
            int aba = _abas.Count;
            tabSpec.Indicador.Click += delegate { CurrentTab = aba; };
            AddView(tabSpec.Indicador, aba);
            _abas.Add(tabSpec);
            if (_atual == -1)
                CurrentTab = 0;
        }

        public int CurrentTab
        {
            get { return _atual; }
            set
            {
                if (value < 0 || value >= _abas.Count || value == _atual)
                    return;
                if (_atual >= 0)
                    _abas[_atual].Conteudo.Visibility = ViewStates.Gone;
                _atual = value;
                _abas[_atual].Conteudo.Visibility = ViewStates.Visible;
                if (TabChanged != null)
                    TabChanged(this, new TabChangeEventArgs(_abas[_atual].Tag));
            }
        }

        public string CurrentTabTag { get { return _atual < 0 ? null : _abas[_atual].Tag; } }

        public void SetCurrentTabByTag(string tag)
        {
            int i = _abas.FindIndex(a => a.Tag == tag);
            if (i >= 0)
                CurrentTab = i;
        }
    }
}
