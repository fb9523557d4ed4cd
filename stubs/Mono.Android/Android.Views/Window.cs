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

        public void SetContentView(int layoutResID) { Conteudo = LayoutInflater.From(_contexto).Inflate(layoutResID, null); }

        public void SetContentView(View view) { Conteudo = view; }

        public View FindViewById(int id) { return Conteudo == null ? null : Conteudo.FindViewById(id); }

        // Opens the options panel, as the menu key does.
        public void OpenPanel(int featureId, KeyEvent @event)
        {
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
        public int Width { get { return 480; } }

        public int Height { get { return 800; } }
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustResize = 16,
        AdjustPan = 32
    }
}
