// Stand-in for the Android host (Mono.Android): Android.Views.Window, IWindowManager and Display; a window holds the
// content view of its activity or dialog. The screen size is a fixed phone size.
using System;
using Android.Content;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        private readonly Context _contexto;
        private readonly Action _abrePainel;

        internal Window(Context contexto, Action abrePainel)
        {
            _contexto = contexto;
            _abrePainel = abrePainel;
        }

        /// <summary>
        /// The content view set by SetContentView.
        /// </summary>
        public View Conteudo { get; private set; }

        public IWindowManager WindowManager { get { return new WindowManagerPadrao(); } }

        public void SetContentView(int layoutResID) { SetContentView(LayoutInflater.From(_contexto).Inflate(layoutResID, null)); }

        public void SetContentView(View view)
        {
            Conteudo = view;
            if (_decor != null)
            {
                _decor.RemoveAllViews();
                _decor.AddView(view);
            }
        }

        /// <summary>
        /// The frame here carries the content id itself, while Android's decor view holds a
        /// separate child frame of that id.
        /// </summary>
        private Android.Widget.FrameLayout _decor;

        // The window's frame, whose child of id Android.Resource.Id.Content holds the content view.
        public View DecorView
        {
            get
            {
                if (_decor == null)
                {
                    _decor = new Android.Widget.FrameLayout(_contexto) { Id = Android.Resource.Id.Content };
                    if (Conteudo != null)
                        _decor.AddView(Conteudo);
                }
                return _decor;
            }
        }

        public int Largura { get; private set; }

        public int Altura { get; private set; }

        public void SetLayout(int width, int height)
        {
            Largura = width;
            Altura = height;
        }

        /// <summary>
        /// Only the content view is searched here, so an id outside it gives null, unlike Android,
        /// which searches the whole decor view.
        /// </summary>
        public View FindViewById(int id) { return Conteudo == null ? null : Conteudo.FindViewById(id); }

        // Opens the options panel, as the menu key does.
        public void OpenPanel(int featureId, KeyEvent @event)
        {
            // The feature id and key event are ignored here; Android opens the panel of the
            // feature given.
            if (_abrePainel != null)
                _abrePainel();
        }

        private class WindowManagerPadrao : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get { return new Display(); } }
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            var tela = new Android.Util.DisplayMetrics();
            outMetrics.WidthPixels = tela.WidthPixels;
            outMetrics.HeightPixels = tela.HeightPixels;
            outMetrics.Density = tela.Density;
            outMetrics.Xdpi = tela.Xdpi;
        }

        /// <summary>
        /// Fixed at 480 by 800 here; Android reports the real display.
        /// </summary>
        public int Width { get { return 480; } }

        public int Height { get { return 800; } }
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public enum Keycode
    {
        Home = 3,
        Back = 4,
        Menu = 82
    }

    public enum WindowFeatures
    {
        OptionsPanel = 0,
        NoTitle = 1,
        Progress = 2,
        IndeterminateProgress = 5
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustResize = 16,
        AdjustPan = 32
    }
}
