/*
 * Shows HTML in a WebView activity, taking either a file path or an inline HTML string from the
 * starting intent, along with a title, a rotation flag and a module number. OnCreate sets the
 * orientation before the base creation runs. It then loads the views, puts the title in the action
 * bar or hides the header, logs the module execution and loads the content. A chrome client
 * reports progress and shows a loading title while the page loads. Going back deletes a report
 * file from the HTML media directory if it exists, and resuming refreshes the unread-message state
 * for the module.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Content.PM;
using Java.IO;
using System.Landix;

using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "HTML", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_Html : ACN_Base
    {
        /// <summary>
        /// Intent extra keys. When both are given, the file extra takes priority over the data
        /// extra.
        /// </summary>
        public const String INTENT_E_TITULO = "com.landix.flex.ACN_Html.INTENT_E_TITULO";
        public const String INTENT_E_DATA = "com.landix.flex.ACN_Html.INTENT_E_DATA";
        public const String INTENT_E_ARQUIVO = "com.landix.flex.ACN_Html.INTENT_E_ARQUIVO";
        public const String INTENT_E_PERMITE_GIRAR = "com.landix.flex.ACN_Html.INTENT_E_PERMITE_GIRAR";
        public const String INTENT_E_EN_MODULO = "com.landix.flex.ACN_Html.INTENT_E_EN_MODULO";
        
        /// <summary>
        /// Stays NENHUM until IniciaActivity reads the module extra, which falls back to -1 when
        /// absent.
        /// </summary>
        EN_Modulos _modulo = EN_Modulos.NENHUM;
        
        WebView wbv_principal = null;

        protected override void OnCreate(Bundle bundle)
        {
            // Orientation is chosen before base.OnCreate. Allowing rotation follows the sensor and
            // turns off forced portrait.
            if (this.Intent.GetBooleanExtra(ACN_Html.INTENT_E_PERMITE_GIRAR, false))
            {
                this.IdfForcaPortrait = false;
                this.RequestedOrientation = ScreenOrientation.Sensor;
            }
            else
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }

            base.OnCreate(bundle);

            IniciaActivity();
        }

        public override void OnBackPressed()
        {
            // Removes a leftover report file from the HTML media directory before leaving.
            if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Html + "relatorio.html"))
                Ldx_File.Deleta(MDN_Diretorios.DirMidia_Html + "relatorio.html");

            base.OnBackPressed();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes unread messages for the module each time the screen comes back to the
            // front.
            AtualizaStatusMensagensNaoLidas(_modulo, null);
        }

        private void IniciaActivity()
        {
            // Read before CarregaComponentesVisuais, which uses the module to decide whether to
            // show the messages button.
            _modulo = (EN_Modulos)this.Intent.GetIntExtra(INTENT_E_EN_MODULO, -1);
      
            CarregaComponentesVisuais();

            if (MD_GlobalVars.IdfUtilizaActionBar) {
                GetTextView(Resource.Id.txvTituloActionBar).Text = this.Intent.GetStringExtra(INTENT_E_TITULO);
                GetTextView(Resource.Id.txvTituloSecundarioActionBar).Visibility = ViewStates.Gone;
                GetFrameLayout(Resource.Id.frmMenuDireita).Visibility = ViewStates.Gone;
            }
            else
            {
                GetLinearLayout(Resource.Id.linCabecalho).Visibility = ViewStates.Gone;
            }

            MDN_GlobalVars.GravaLogModulo(_modulo, ENN_AcaoDireito.EXECUTAR, "HTML["+this.Intent.GetStringExtra(INTENT_E_TITULO)+"]");

            this.Title = this.Intent.GetStringExtra(INTENT_E_TITULO);

            // A file path is loaded through a file URL. Otherwise the data extra is used, and it
            // must not be null because Replace is called on it.
            if (this.Intent.GetStringExtra(INTENT_E_ARQUIVO) != null)
            {
                wbv_principal.LoadUrl("file:///" + this.Intent.GetStringExtra(INTENT_E_ARQUIVO));
            }
            else
            {
                String htmlConteudo = this.Intent.GetStringExtra(INTENT_E_DATA);

                // Characters with URL meaning are percent-escaped before LoadData. The percent
                // sign is escaped first so that the later escapes are not escaped again.
                htmlConteudo = htmlConteudo.Replace("%", "%25");
                htmlConteudo = htmlConteudo.Replace("#", "%23");
                htmlConteudo = htmlConteudo.Replace("\\", "%27");
                htmlConteudo = htmlConteudo.Replace("?", "%3f");

                // An XML declaration is put before the content, which is then loaded as UTF-8
                // HTML.
                wbv_principal.LoadData(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>" + htmlConteudo, "text/html", "utf-8");
            }

            // A scale of 0 leaves the initial zoom to the WebView's default.
            wbv_principal.SetInitialScale(0);
            wbv_principal.SetWebChromeClient(new CustomWebChromeClient(this));
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.Visao_WebViewHtml);

            if (_modulo != EN_Modulos.NENHUM)
            {
                GetFrameLayout(Resource.Id.frmMenuDireita).Visibility = ViewStates.Visible;

                GetImageButton(Resource.Id.btnMensagens).Click += delegate
                {
                    AbreModuloMensagens(_modulo, null);
                };  
            }

            wbv_principal = FindViewById<WebView>(Resource.Id.wbv_ACN_Html);

            // Adds the WebView's zoom control view to the top of the window's content frame and
            // keeps it hidden.
            FrameLayout placeholder = (FrameLayout)this.Window.DecorView.FindViewById(Android.Resource.Id.Content);

            View zoomControls = wbv_principal.ZoomControls;
            FrameLayout.LayoutParams parameters = new FrameLayout.LayoutParams(
                    FrameLayout.LayoutParams.MatchParent,
                    FrameLayout.LayoutParams.WrapContent, GravityFlags.Top);

            placeholder.AddView(zoomControls, parameters);
            zoomControls.Visibility = ViewStates.Gone;

            // JavaScript is turned on only when the title extra equals this exact text. The title
            // extra must be present, since Equals is called on it.
            if (this.Intent.GetStringExtra(INTENT_E_TITULO).Equals("Transmissões"))
            {
                wbv_principal.Settings.JavaScriptEnabled = true;
            }

            AddDisposable(wbv_principal);            
        }

        /// <summary>
        /// Shows the activity's progress while loading and swaps the title for a loading text until
        /// the page finishes.
        /// </summary>
        public class CustomWebChromeClient : WebChromeClient
        {

            private Activity _context;
            private string tituloInicial;
            
            public CustomWebChromeClient(Activity context)
            {
                _context = context;
                // Captured when the client is created. IniciaActivity creates it after setting the
                // title, so it holds the intent title.
                tituloInicial = _context.Title;
            }
            
            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);

                // Activities and WebViews measure progress with different scales.
                _context.SetProgress(newProgress * 100);

                // Only a value of exactly 100 restores the title. Every other value shows the
                // loading text.
                if (newProgress == 100)
                {
                    _context.Title = tituloInicial;
                }
                else
                {
                    _context.Title = "Carregando...";
                }
            }
        }
    }
}
