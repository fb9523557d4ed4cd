/*
 * Shows one attachment, named by the INTENT_E_ARQUIVO extra, inside the INTENT_E_DIRETORIO folder,
 * choosing a presentation from the file's type. Images, videos and HTML pages go into a Gallery
 * through ImagemAdapter, VideoAdapter or WebAdapter, each listing the folder's files that match
 * the given name followed by "*.*". Audio instead hides the gallery area and plays through a
 * MediaPlayer when the play button is pressed. The zoom controls change the gallery height in
 * steps derived from its width. A missing folder, or an empty gallery for a non-audio type, ends
 * in an alert that cancels the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Modelo;
using System;
using System.IO;
using DORTATIX;

namespace Visao
{
	[Activity(
		Label = "Visualizar Anexos",
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateHidden,
		ScreenOrientation = ScreenOrientation.Sensor,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation )]
	public class ACN_VisualizarAnexos : ACN_Base
	{
		#region constantes
		public const string INTENT_E_DIRETORIO = "com.landix.flex.ACN_VisualizarAnexos.INTENT_E_DIRETORIO";
		public const string INTENT_E_ARQUIVO = "com.landix.flex.ACN_VisualizarAnexos.INTENT_E_ARQUIVO";
		#endregion constantes

		#region var_visuais
		private Gallery glr_miniaturas;
		private ZoomControls zcn_imageZoom;
		private ImageButton ibt_play;
		#endregion var_visuais

		#region var_instancia
		/// <summary>
		/// Current audio player, kept so a new play or Back can stop and release the previous one.
		/// </summary>
		MediaPlayer _player;
		/// <summary>
		/// Height step in pixels computed by the most recent zoom call.
		/// </summary>
		private int _zoomTemp;
		#endregion var_instancia

		#region eventos
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			this.IniciaActivity();
		}

		protected override void OnDestroy()
		{
			// An adapter is set only for image, video and HTML files, so it may be absent here.
			if (this.glr_miniaturas != null && this.glr_miniaturas.Adapter != null)
				this.glr_miniaturas.Adapter.Dispose();

			base.OnDestroy();
		}

		protected override void OnResume()
		{
			base.OnResume();

			this.AtualizaStatusMensagensNaoLidas(EN_Modulos.VIS_IMAGENS_PRODUTO, null);
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();

			// Releases any audio still playing when leaving by Back.
			if (this._player != null)
			{
				this._player.Stop();
				this._player.Dispose();
				this._player = null;
			}
		}
		#endregion eventos

		#region metodos
		private void IniciaActivity()
		{
			this.CarregaComponentesVisuais();

			this.Title = this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO);

			// With the action bar, the file name goes into the custom title and the subtitle is
			// hidden; otherwise the cll_SeArquivo block is hidden.
			if (MD_GlobalVars.IdfUtilizaActionBar)
			{
				this.GetTextView(Resource.Id.ctv_Titulo).Text = this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO);
				this.GetTextView(Resource.Id.ctv_Subtitulo).Visibility = ViewStates.Gone;
			}
			else
			{
				this.GetLinearLayout(Resource.Id.cll_SeArquivo).Visibility = ViewStates.Gone;
			}


			string diretorio = "";

			diretorio = this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_DIRETORIO);

			// Checked before any adapter is built, because each adapter lists this folder in its
			// constructor.
			if (!Directory.Exists(diretorio))
			{
				Ldx_AlertDialog.Alerta("Não há anexo disponível para visualização!", this, delegate(object o, EventArgs args)
				{
					this.CancelaAbertura();
				}, false, ENN_TipoAlerta.NEGATIVO);
				return;
			}

			MDN_File ldx_file = new MDN_File(diretorio + "/" + this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO));

			// Types other than these four set no adapter and no audio layout, so they reach the
			// empty-gallery alert below.
			if (ldx_file.TipoArquivo.Tipo == ENN_TipoFile.IMAGEM)
			{
				this.glr_miniaturas.Adapter = new ImagemAdapter(this, diretorio, this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO));
			}
			else if (ldx_file.TipoArquivo.Tipo == ENN_TipoFile.VIDEO)
			{
				this.glr_miniaturas.Adapter = new VideoAdapter(this, diretorio, this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO));
			}
			else if (ldx_file.TipoArquivo.Tipo == ENN_TipoFile.HTML)
			{
				this.glr_miniaturas.Adapter = new WebAdapter(this, diretorio, this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO));
			}
			else if (ldx_file.TipoArquivo.Tipo == ENN_TipoFile.AUDIO)
			{
				// Audio swaps the gallery area for the play panel and hides zoom, since there is
				// nothing to resize.
				this.FindViewById<LinearLayout>(Resource.Id.cll_conteudoVisualizar).Visibility = ViewStates.Gone;
				this.FindViewById<LinearLayout>(Resource.Id.cll_audio).Visibility = ViewStates.Visible;
				this.zcn_imageZoom.Visibility = ViewStates.Gone;
				this.ShowToast("Aperte o PLAY para reproduzir",ToastLength.Long);
			}

			// Audio is exempt because it never gets a gallery adapter.
			if (this.glr_miniaturas.Count <= 0 && ldx_file.TipoArquivo.Tipo != ENN_TipoFile.AUDIO)
			{
				Ldx_AlertDialog.Alerta("Não há anexo disponível para visualização!", this, delegate(object o, EventArgs args)
				{
					this.CancelaAbertura();
				}, false, ENN_TipoAlerta.NEGATIVO);
				return;
			}
		}

		private void CarregaComponentesVisuais()
		{
			this.SetContentView(Resource.Layout.cn_visualizar_anexos);

			this.glr_miniaturas = this.FindViewById<Gallery>(Resource.Id.glr_miniaturas);
			this.ibt_play = this.FindViewById<ImageButton>(Resource.Id.ibt_play);
			this.zcn_imageZoom = this.FindViewById<ZoomControls>(Resource.Id.zcn_imageZoom);

			this.ibt_play.Click += delegate(object o, EventArgs args)
			{
				this.ReproduzAudio();
			};

			this.zcn_imageZoom.ZoomInClick += delegate(object o, EventArgs args)
			{
				this.ZoomIn();
			};

			this.zcn_imageZoom.ZoomOutClick += delegate(object o, EventArgs args)
			{
				this.ZoomOut();
			};

			this.AddDisposable(this.glr_miniaturas);
			this.AddDisposable(this.zcn_imageZoom);
		}

		private void ZoomIn()
		{
			// The first step is a quarter of the width, e.g. width 800 gives 200. If the taller
			// gallery would exceed its width, the next step is 15% (120), then 5% (40), then 99%
			// (792). If none fits, the height is left unchanged.
			this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.75m));

			if (this.glr_miniaturas.Height + this._zoomTemp > (this.glr_miniaturas.Width))
			{
				this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.85m));
				if (this.glr_miniaturas.Height + this._zoomTemp > (this.glr_miniaturas.Width))
				{
					this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.95m));
					if (this.glr_miniaturas.Height + this._zoomTemp > (this.glr_miniaturas.Width))
					{
						this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.01m));
						if (this.glr_miniaturas.Height + this._zoomTemp > (this.glr_miniaturas.Width))
						{
							return;
						}
					}
				}
			}

			// The width still fills the parent; only the height changes, centred horizontally.
			LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, this.glr_miniaturas.Height + this._zoomTemp);

			param.Gravity = Android.Views.GravityFlags.CenterHorizontal;

			this.glr_miniaturas.LayoutParameters = param;
		}

		private void ZoomOut()
		{
			// Mirrors ZoomIn against the minHeightGallery minimum. It tries steps of 25%, 15% and
			// then 5% of the width (e.g. 200, 120, 40 for width 800). If even the last step would
			// go below the minimum, the height is left alone.
			this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.75m));

			if ((this.glr_miniaturas.Height - this._zoomTemp) < this.Resources.GetDimension(Resource.Dimension.minHeightGallery))
			{
				this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.85m));
				if ((this.glr_miniaturas.Height - this._zoomTemp) < this.Resources.GetDimension(Resource.Dimension.minHeightGallery))
				{
					this._zoomTemp = (int)(this.glr_miniaturas.Width - (this.glr_miniaturas.Width * 0.95m));
					if ((this.glr_miniaturas.Height - this._zoomTemp) < this.Resources.GetDimension(Resource.Dimension.minHeightGallery))
					{
						return;
					}
				}
			}

			LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, this.glr_miniaturas.Height - this._zoomTemp);

			param.Gravity = Android.Views.GravityFlags.CenterHorizontal;

			this.glr_miniaturas.LayoutParameters = param;
		}

		private void ReproduzAudio()
		{
			// Releasing the previous player first makes a repeated tap restart playback instead of
			// overlapping it.
			if (this._player != null)
			{
				this._player.Stop();
				this._player.Dispose();
				this._player = null;
			}

			this.ShowToast("Reproduzindo...", ToastLength.Short);
			// MediaPlayer.Create returns null when the player can't be created, so playback starts
			// only on success.
			this._player = MediaPlayer.Create(this, Android.Net.Uri.Parse(this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_DIRETORIO) + "/" + this.Intent.GetStringExtra(ACN_VisualizarAnexos.INTENT_E_ARQUIVO)));
			if (this._player != null)
				this._player.Start();
		}
		#endregion metodos

	}
}
