// Stand-in for the Android host (Mono.Android): Android.Webkit.WebView, WebSettings and WebChromeClient; a web view
// holds the address or the HTML it was given to load (nothing is drawn here), and when the load ends it tells its
// chrome client the progress reached 100, on the UI thread's queue as on Android.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        private WebChromeClient _cliente;
        private View _zoom;

        public WebView(Context context) : base(context) { Settings = new WebSettings(); }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { Settings = new WebSettings(); }
        public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Settings = new WebSettings(); }
        public WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Settings = new WebSettings(); }

        public WebSettings Settings { get; private set; }

        public string Url { get; private set; }

        /// <summary>
        /// The HTML given by LoadData or LoadDataWithBaseURL, or null when an address was loaded.
        /// </summary>
        public string Dados { get; private set; }

        public int EscalaInicial { get; private set; }

        public View ZoomControls
        {
            get
            {
                if (_zoom == null)
                    _zoom = new Android.Widget.ZoomControls(Context);
                return _zoom;
            }
        }

        public void LoadUrl(string url)
        {
            Url = url;
            Dados = null;
            Carregou();
        }

        // The data is read as a data: address, so %xx escapes are decoded.
        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType + "," + data;
            Dados = Uri.UnescapeDataString(data);
            Carregou();
        }

        // The data is taken as it is, with no escapes decoded; relative links resolve against baseUrl.
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl ?? "about:blank";
            Dados = data;
            Carregou();
        }

        private void Carregou()
        {
            new Handler(Looper.MainLooper).Post(delegate
            {
                if (_cliente != null)
                    _cliente.OnProgressChanged(this, 100);
            });
        }

        public void SetInitialScale(int scaleInPercent) { EscalaInicial = scaleInPercent; }

        public void SetWebChromeClient(WebChromeClient client) { _cliente = client; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }
}
