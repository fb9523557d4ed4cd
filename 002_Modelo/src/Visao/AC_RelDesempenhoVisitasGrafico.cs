/*
 * Draws a square chart of visited versus not-visited client counts and shows it with two text
 * legends. The three totals arrive as int extras on the starting Intent, with any missing one read
 * as 0, and are copied into fields once during creation. After that, the pie and bar radio buttons
 * each call GeraGrafico, which discards the previous bitmap and renders a new one of the chosen
 * type. Setup draws the pie first while _lockChange is set, so the radio click handlers do nothing
 * until that first drawing is done.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using Android.Util;

using System.Landix;

using Modelo;
using DORTATIX;

namespace Visao
{
	[Activity (Label = "Gráfico", 
				WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, 
				ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
				ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]			
	public class AC_RelDesempenhoVisitasGrafico : ACN_Base
	{
		/// <summary>
		/// Extra keys the caller fills with the total, visited and not-visited client counts;
		/// IniciaActivity reads each one with a default of 0.
		/// </summary>
		public const string INTENT_E_TOT_CLIENTES = "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES";
		public const string INTENT_E_TOT_CLIENTES_VISITADOS = "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_VISITADOS";
		public const string INTENT_E_TOT_CLIENTES_NAO_VISITADOS = "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_NAO_VISITADOS";
		
		enum EN_TipoGrafico { PIZZA=0, BARRA=1 }
		
		/// <summary>
		/// Current chart image. GeraGrafico recycles and disposes it before each redraw, so only
		/// one chart bitmap is held at a time.
		/// </summary>
		Bitmap bmpGrafico;
	
		RadioButton rbt_graficoPizza;
		RadioButton rbt_graficoBarra;

		int _totClientesVisitados = 0;
		int _totClientesNaoVisitados = 0;
		int _totalClientes = 0;
		
		bool _lockChange = false;
			
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			IniciaActivity();
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, null);
		}
		
		private void rbt_graficoPizza_Click(object sender, EventArgs e)
		{
			if (_lockChange)
				return;
		
			GeraGrafico(EN_TipoGrafico.PIZZA);
		}

		private void rbt_graficoBarra_Click(object sender, EventArgs e)
		{
			if (_lockChange)
				return;
		
			GeraGrafico(EN_TipoGrafico.BARRA);
		}
		
		private void IniciaActivity()
		{
			_lockChange = true;
			
			_totalClientes = Intent.GetIntExtra(INTENT_E_TOT_CLIENTES,0);
			_totClientesVisitados = Intent.GetIntExtra(INTENT_E_TOT_CLIENTES_VISITADOS,0);
			_totClientesNaoVisitados = Intent.GetIntExtra(INTENT_E_TOT_CLIENTES_NAO_VISITADOS,0);
		
			CarregaComponentesVisuais();
						
			ConfiguraModulo();

			GeraGrafico(EN_TipoGrafico.PIZZA);
			_lockChange = false;
		}
		
		private void CarregaComponentesVisuais()
		{
			SetContentView (Resource.Layout.consulta_resultado_grafico);
			GetFrameLayout(Resource.Id.fly_background).Visibility = ViewStates.Visible;
			
			rbt_graficoPizza = FindViewById<RadioButton>(Resource.Id.rbt_graficoPizza);
			rbt_graficoBarra = FindViewById<RadioButton>(Resource.Id.rbt_graficoBarra);

			rbt_graficoPizza.Click += new EventHandler(rbt_graficoPizza_Click);
			rbt_graficoBarra.Click += new EventHandler(rbt_graficoBarra_Click);
			
			AddDisposable(bmpGrafico);
			AddDisposable(rbt_graficoPizza);
			AddDisposable(rbt_graficoBarra);
		}
		
		private void ConfiguraModulo()
		{
			GetTextView(Resource.Id.txv_tituloModuloAtivo).Text = "Gráfico de Desempenho de Visitas";

			GetImageButton(Resource.Id.img_recadosMensagens).Click += (b,c) =>
			{
				AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, null);
			};
			
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, ENN_AcaoDireito.EXECUTAR, "");
	
			ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, "", this);
		}
		
		/// <summary>
		/// Builds a fresh square bitmap whose side is what ConvertPixelsToDp returns for the screen
		/// width, and fills it opaque white. It draws the chosen chart into it through the Ldx
		/// chart helpers and puts it in img_g1. The legends are rewritten from the stored counts on
		/// every call.
		/// </summary>
		private void GeraGrafico(EN_TipoGrafico tipoGrafico)
		{	
			if (bmpGrafico != null)
			{
				bmpGrafico.Recycle();
				bmpGrafico.Dispose();
			}
				
			DisplayMetrics metrics = this.Resources.DisplayMetrics;         
			int width = ConvertPixelsToDp(metrics.WidthPixels);			
			int height = width;
		
			bmpGrafico = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);		
			bmpGrafico.EraseColor(Color.Argb(255,255,255,255));
			
			if (tipoGrafico == EN_TipoGrafico.PIZZA)
			{
				// Pie slices use the raw counts: visited first in graficoVerde, then not-visited
				// in graficoVermelho.
				int[] resvalores = { _totClientesVisitados, _totClientesNaoVisitados };
				int[] resvalorescor = { 2, 4 };
							
				Android.Graphics.Color[] arrCores = {
															this.Resources.GetColor(Resource.Color.graficoVerde),
															this.Resources.GetColor(Resource.Color.graficoVermelho),
													};
	
				System.Landix.Ldx_ChartPie.Draw(ref bmpGrafico, arrCores, resvalores, resvalorescor);
			}
			else
			{
				// Scales each count to the bitmap height. With height 720 and 40 clients, 30
				// visited give 30*720/40 = 540 and 10 not visited give 180. Integer division
				// truncates, and a total of 0 yields 0 instead of dividing by zero.
				int valor1 = (_totalClientes == 0) ? 0 : (_totClientesVisitados * height) / _totalClientes;
				int valor2 = (_totalClientes == 0) ? 0 : (_totClientesNaoVisitados * height) / _totalClientes;

				// A height of 0 is raised to 1 before drawing. Each bar gets a quarter of the
				// bitmap width, e.g. 180 for width 720.
				int[] resvalores = { (valor1 == 0 ? 1 : valor1), (valor2 == 0 ? 1 : valor2) };
				int[] resvalorescor = { (width/4), (width/4) };
							
				Android.Graphics.Color[] arrCores = {
															this.Resources.GetColor(Resource.Color.graficoVerde),
															this.Resources.GetColor(Resource.Color.graficoVermelho),
													};
	
				System.Landix.Ldx_ChartBar.Draw(ref bmpGrafico, arrCores, resvalores, resvalorescor);
			}
			
			ImageView img_g1 = GetImageView(Resource.Id.img_g1);
			img_g1.SetImageBitmap(bmpGrafico);
			
			GetTextView(Resource.Id.txv_legendaV3V1).Text = _totClientesVisitados.ToString() + " Clientes Visitados";
			GetTextView(Resource.Id.txv_legendaV5V1).Text = _totClientesNaoVisitados.ToString() + " Clientes Não Visitados";
		}
		
		/// <summary>
		/// Returns the pixel value truncated when density is above 1, and otherwise multiplies it
		/// by density. For example, 480 px at density 0.75 gives 360, while 1080 px at density 2
		/// stays 1080.
		/// </summary>
		private int ConvertPixelsToDp(float pixelValue)
		{
		    var dp = 0;         
		    if (this.Resources.DisplayMetrics.Density > 1)
		    {
		        dp = (int)pixelValue;
		    }
		    else
		    {
		        dp = (int)(pixelValue * this.Resources.DisplayMetrics.Density);
		    }
		
		    return dp;
		}
	}
}
