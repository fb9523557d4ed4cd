/*
 * Shows the product images whose file names start with a mask passed in the intent, in a swipeable
 * gallery with a position counter and zoom buttons. OnCreate fixes the orientation from an intent
 * flag, then IniciaActivity inflates the views, sets the titles, resolves the image directory from
 * the mask and hands it to ImageAdapter. When the directory is missing or holds no match, an alert
 * closes the screen. The adapter builds one ImageView per file on demand and keeps it until
 * OnDestroy disposes the adapter, and with it every cached view. The zoom buttons resize the
 * gallery height in steps derived from its width.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using System.Landix;
using Modelo;
using Android.Graphics.Drawables;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Visualizar Imagens", ScreenOrientation = ScreenOrientation.Sensor,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    public class ACN_VisualizarImagens : ACN_Base
    {
        //Intent
        public const string INTENT_E_TITLE = "com.landix.flex.ACN_VisualizarImagens.INTENT_E_TITLE";
        /// <summary>
        /// The mask is used twice: ObtemDiretorio turns it into the subdirectory under
        /// DirArquivosImagens, and ImageAdapter uses it as the file-name prefix.
        /// </summary>
        public const string INTENT_E_MASCARA = "com.landix.flex.ACN_VisualizarImagens.INTENT_E_MASCARA";
        /// <summary>
        /// When true, OnCreate lets the screen rotate with the sensor; when absent or false the
        /// screen stays portrait.
        /// </summary>
        public const string INTENT_E_PERMITE_GIRAR = "com.landix.flex.ACN_VisualizarImagens.INTENT_E_PERMITE_GIRAR";
        //
        //Componentes
        private Gallery glr_miniaturas;
        private TextView txv_qtdeImagens;
        private ZoomControls zcn_imageZoom;
        /// <summary>
        /// Height step computed by the last ZoomIn or ZoomOut call; it is read only inside those
        /// methods, right after being set.
        /// </summary>
        private int _zoomTemp = 0;
        /// <summary>
        /// The orientation is chosen before base.OnCreate, so the base setup already sees
        /// IdfForcaPortrait and RequestedOrientation in their final state.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            if (Intent.GetBooleanExtra(INTENT_E_PERMITE_GIRAR, false))
            {
                IdfForcaPortrait = false;
                RequestedOrientation = ScreenOrientation.Sensor;
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            base.OnCreate(bundle);

            IniciaActivity();
        }

        /// <summary>
        /// Disposing the adapter releases every ImageView it cached. The null checks cover a
        /// destroy before an adapter was assigned, for example when IniciaActivity returned early
        /// because the directory was missing.
        /// </summary>
        protected override void OnDestroy()
        {
            if (glr_miniaturas != null && glr_miniaturas.Adapter != null)
                glr_miniaturas.Adapter.Dispose();
            base.OnDestroy();
        }

        #region EVENTOS
        /// <summary>
        /// Updates the counter as a one-based position over the total, e.g. position 2 of 5 images
        /// shows "3/5".
        /// </summary>
        void glr_miniaturas_ItemSelectedEventArgs(object sender, AdapterView.ItemSelectedEventArgs args)
        {
            txv_qtdeImagens.Text = (args.Position + 1).ToString() + "/" + glr_miniaturas.Adapter.Count.ToString();
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Refreshes the unread-message indicator for the image module each time the screen returns
        /// to the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.VIS_IMAGENS_PRODUTO, null);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            Title = Intent.GetStringExtra(INTENT_E_TITLE);

            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.actionBar_titulo).Text = Intent.GetStringExtra(INTENT_E_TITLE);
                GetTextView(Resource.Id.actionBar_data).Visibility = ViewStates.Gone;
            }
            else
            {
                GetLinearLayout(Resource.Id.layout_App_Title).Visibility = ViewStates.Gone;
            }
			
			//Carrega as imagens do diretorio
            string diretorio = "";
            // The path is built by plain concatenation, so any separator must come from
            // DirArquivosImagens or from the value ObtemDiretorio returns.
            diretorio = MDN_Diretorios.DirArquivosImagens + Ldx_OtimizaArmazenamentoArquivos.ObtemDiretorio(Intent.GetStringExtra(INTENT_E_MASCARA));
            // A missing directory shows a negative alert whose callback cancels the opening; the
            // return skips creating the adapter, so the gallery stays empty.
            if (!Directory.Exists(diretorio))
            {
                Ldx_AlertDialog.Alerta("Não há imagem disponível para visualização!", this,
                delegate{
                CancelaAbertura();
                }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            glr_miniaturas.Adapter = new ImageAdapter(this, diretorio, Intent.GetStringExtra(INTENT_E_MASCARA));
            // Gallery.Count comes from the adapter, i.e. the number of files matching the mask.
            // Zero triggers the same alert, but execution continues on to the message check below.
            if (glr_miniaturas.Count <= 0)
            {
                Ldx_AlertDialog.Alerta("Não há imagem disponível para visualização!", this, 
                delegate{
                CancelaAbertura();                 
                },false, ENN_TipoAlerta.NEGATIVO);
            }

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.VIS_IMAGENS_PRODUTO, null,this);
        }

        private void CarregaComponentesVisuais()
        {
            // The layout must be set before any FindViewById or Get* lookup, or those lookups find
            // no views.
            SetContentView(Resource.Layout.ACN_VisualizarImagens);
            GetFrameLayout(Resource.Id.actionBar_moduloMensagem).Visibility = ViewStates.Visible;
            // The message button opens the message module for the same module code used in
            // OnResume.
            GetImageButton(Resource.Id.actionBar_moduloMensagem_btn).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.VIS_IMAGENS_PRODUTO, null);
            };
            glr_miniaturas = FindViewById<Gallery>(Resource.Id.glr_miniaturas);
            zcn_imageZoom = FindViewById<ZoomControls>(Resource.Id.zcn_imgZoom);
            txv_qtdeImagens = FindViewById<TextView>(Resource.Id.txv_qtdeImagens);
            // Selection drives the counter text shown in txv_qtdeImagens.
            glr_miniaturas.ItemSelected +=new EventHandler<AdapterView.ItemSelectedEventArgs>(glr_miniaturas_ItemSelectedEventArgs);
            zcn_imageZoom.ZoomInClick += delegate {
                ZoomIn();
            };
            zcn_imageZoom.ZoomOutClick += delegate
            {
                ZoomOut();
            };
            AddDisposable(glr_miniaturas);
            AddDisposable(zcn_imageZoom);
            AddDisposable(txv_qtdeImagens);
        }

        /// <summary>
        /// Tries successively smaller steps, each a fraction of the gallery width, and takes the
        /// first one that keeps the new height at or below the width. Example: width 800, height
        /// 700: step 200 gives 900, step 120 gives 820, step 40 gives 740, so the height becomes
        /// 740. The last step is 99% of the width, which passes only when the current height is at
        /// most 1% of the width; otherwise nothing changes.
        /// </summary>
        private void ZoomIn()
        {
            // The int cast truncates the decimal result: width 1081 gives 1081 - 810.75 = 270.25,
            // so the step is 270.
            _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.75M);
            if (glr_miniaturas.Height + _zoomTemp > glr_miniaturas.Width)
            {
                _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.85M);
                if (glr_miniaturas.Height + _zoomTemp > glr_miniaturas.Width)
                {
                    _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.95M);
                    if (glr_miniaturas.Height + _zoomTemp > glr_miniaturas.Width)
                    {
                        _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.01M);
                        if (glr_miniaturas.Height + _zoomTemp > glr_miniaturas.Width)
                        {
                            return;
                        }
                    }
                }
            }
            // Width stays MatchParent and only the height changes; the new LinearLayout params
            // also keep the gallery centred horizontally.
            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, glr_miniaturas.Height + _zoomTemp);
            parms.Gravity = GravityFlags.CenterHorizontal;

            glr_miniaturas.LayoutParameters = parms;
        }

        /// <summary>
        /// Mirror of ZoomIn: shrinks the height by the largest step (25%, 15%, then 5% of the
        /// width) that keeps it at or above the visImgMaxHeight dimension, which here acts as the
        /// lowest height allowed. Example: width 800, height 500, dimension 300 px: 500 - 200 = 300
        /// is not below 300, so the height becomes 300. If even the 5% step would go below, the
        /// height is left unchanged.
        /// </summary>
        private void ZoomOut()
        {
            _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.75M);
            if (glr_miniaturas.Height - _zoomTemp < Resources.GetDimension(Resource.Dimension.visImgMaxHeight))
            {
                _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.85M);
                if (glr_miniaturas.Height - _zoomTemp < Resources.GetDimension(Resource.Dimension.visImgMaxHeight))
                {
                    _zoomTemp = (int)((decimal)(glr_miniaturas.Width) - (decimal)glr_miniaturas.Width * 0.95M);
                    if (glr_miniaturas.Height - _zoomTemp < Resources.GetDimension(Resource.Dimension.visImgMaxHeight))
                    {
                        return;
                    }                    
                }
            }
            LinearLayout.LayoutParams parms = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, glr_miniaturas.Height - _zoomTemp);
            parms.Gravity = GravityFlags.CenterHorizontal;

            glr_miniaturas.LayoutParameters = parms;
        }
        #endregion
    }

    /// <summary>
    /// Gallery adapter over the files found once at construction. Count is the number of matched
    /// paths, and views are created lazily and cached per path for the adapter's lifetime.
    /// </summary>
    public class ImageAdapter : BaseAdapter
    {
        #region Variaveis
        private Context _context;
        /// <summary>
        /// Full file paths from Directory.GetFiles; their order sets the gallery positions.
        /// </summary>
        public string[] _images;
        /// <summary>
        /// Parallel lists: the view at index i belongs to the path at index i of
        /// _listaNomesImageView, so both are always appended together.
        /// </summary>
        private List<ImageView> _listaImageView = new List<ImageView>();
        private List<string> _listaNomesImageView = new List<string>();
        #endregion

        #region Propriedades
        public override int Count
        {
            get
            {
                return this._images.Length;
            }
        }
        #endregion

        #region Metodos
        public ImageAdapter(Context context, string diretorioImagens,string mascara)
        {
            _context = context;
            // Matches files whose names begin with the mask, e.g. mask "P10" matches "P10_a.jpg".
            // A directory that does not exist throws here, which is why IniciaActivity checks for
            // it before creating the adapter.
            _images = Directory.GetFiles(diretorioImagens, mascara + "*.*");
        }
        /// <summary>
        /// Ignores convertView and returns the cached ImageView for the path if one exists, so each
        /// file is loaded only once. Otherwise a new view is filled through SetImageURI on the
        /// plain path, scaled to fit and cached. Any exception returns a blank ImageView that is
        /// not cached, so the next request for that position tries again.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                if (_listaNomesImageView.Contains(_images[position].ToString()))
                {
                    return _listaImageView[_listaNomesImageView.IndexOf(_images[position].ToString())];
                }
                ImageView imgView = new ImageView(this._context);
                imgView.SetImageURI(Android.Net.Uri.Parse(_images[position].ToString()));
                imgView.LayoutParameters = new Gallery.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                imgView.SetScaleType(ImageView.ScaleType.FitCenter);
                imgView.Tag = imgView;
                _listaImageView.Add(imgView);
                _listaNomesImageView.Add(_images[position].ToString());
                return imgView;
            }
            catch {
                return new ImageView(this._context);
            }
        }
        /// <summary>
        /// Each cached ImageView is disposed only when disposing is true; finalizer-driven calls
        /// leave the list alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                foreach (ImageView img in _listaImageView)
                {
                    img.Dispose();
                }
            }
        }
        /// <summary>
        /// No item objects or ids are exposed: every position reports null here and id 0 below.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }
        #endregion
    }
}
