/*
 * Lets the user enter search text, an optional date range and a search type for the order-status
 * report, then returns all of them to the calling activity as result extras. The launching intent
 * supplies the starting state of the date-filter checkbox and both date buttons, and the same keys
 * are written back on return along with the text and the chosen type. Each date button opens a
 * date picker seeded by parsing its own text. The picker's callback writes the picked date back as
 * dd/MM/yyyy, so the next click can parse it the same way.
 */
using System;
using System.Landix;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider; 
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Modelo;
using DORTATIX;

using Path = System.IO.Path;

namespace Visao 
{
	[Activity (Label="Busca Pedidos", WindowSoftInputMode=SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation=ScreenOrientation.Portrait, ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]			
	public class AC_BuscaRelStatusPedidos : ACN_Base
	{
		/// <summary>
		/// These three keys are read in IniciaActivity to seed the screen and written again by
		/// RetornaBusca. The result therefore carries the same extras the screen was opened with,
		/// possibly changed by the user.
		/// </summary>
		public const string INTENT_ES_IDF_BUSCA_DATA = "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_IDF_BUSCA_DATA";
		public const string INTENT_ES_DATA_INICIAL = "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_INICIAL";
		public const string INTENT_ES_DATA_FINAL = "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_FINAL";
		public const string INTENT_ES_BUSCA = "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_BUSCA";
		/// <summary>
		/// Written only on return, carrying the chosen ENN_TipoFiltroRetorno cast to int.
		/// </summary>
		public const string INTENT_S_TIPO_BUSCA = "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_S_TIPO_BUSCA";
		
		private CheckBox ckb_filtraData = null;
		
		private EditText edt_busca = null;
		
		private Button btn_dataInicial = null;
		private Button btn_dataFinal = null;

		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate(bundle);
			
			IniciaActivity();
		}
		
		protected override void OnDestroy()
		{
			DestroiObjetos();
			
			base.OnDestroy();
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			
			AtualizaStatusMensagensNaoLidas(EN_Modulos.RELATORIO_STATUS_PEDIDOS, null);			
		}

		private void btn_dataInicial_Click(object sender, EventArgs e) {
			// Parses the button text by fixed positions: characters 0-1 are the day, 3-4 the month
			// and 6-9 the year. The month is reduced by one because the picker takes a zero-based
			// month, so text with month 03 opens on index 2. Any other text layout makes Substring
			// or Parse throw.
			DatePickerDialog dtp = new DatePickerDialog(this, new EventHandler<DatePickerDialog.DateSetEventArgs>(this.dtp_dataInicial_TimePickerCallback), System.Int32.Parse(btn_dataInicial.Text.Substring(6,4)), System.Int32.Parse(btn_dataInicial.Text.Substring(3,2))-1, System.Int32.Parse(btn_dataInicial.Text.Substring(0,2)));
			dtp.Show();
		}

		private void btn_dataFinal_Click(object sender, EventArgs e) {
			DatePickerDialog dtp = new DatePickerDialog(this, new EventHandler<DatePickerDialog.DateSetEventArgs>(this.dtp_dataFinal_TimePickerCallback), System.Int32.Parse(btn_dataFinal.Text.Substring(6,4)), System.Int32.Parse(btn_dataFinal.Text.Substring(3,2))-1, System.Int32.Parse(btn_dataFinal.Text.Substring(0,2)));
			dtp.Show();
		}
		
		private void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			// Writing dd/MM/yyyy keeps the fixed character positions that btn_dataInicial_Click
			// parses on the next tap.
			btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
		}
		private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
		}
		
		private void IniciaActivity()
		{
			CarregaComponentesVisuais();
			
			GetTextView(DORTATIX.Resource.Id.tv_titulo_activity).Text = "Busca de Pedidos";
			// With no extra, the checkbox starts unchecked. The date buttons show whatever strings
			// the caller passed, and these must already be in dd/MM/yyyy form for the pickers to
			// open.
			ckb_filtraData.Checked = Intent.GetBooleanExtra(INTENT_ES_IDF_BUSCA_DATA, false);
			btn_dataInicial.Text = Intent.GetStringExtra(INTENT_ES_DATA_INICIAL);
			btn_dataFinal.Text = Intent.GetStringExtra(INTENT_ES_DATA_FINAL);
		}

		private void CarregaComponentesVisuais()
		{
			SetContentView(DORTATIX.Resource.Layout.ly_busca_rel_pedido);
			
			ckb_filtraData = FindViewById<CheckBox>(DORTATIX.Resource.Id.ckb_filtra_data);
			
			edt_busca = FindViewById<EditText>(DORTATIX.Resource.Id.edt_busca);
			
			btn_dataInicial = FindViewById<Button>(DORTATIX.Resource.Id.btn_dt_inicial);
			btn_dataInicial.Click += this.btn_dataInicial_Click;
			
			btn_dataFinal = FindViewById<Button>(DORTATIX.Resource.Id.btn_dt_final);
			btn_dataFinal.Click += this.btn_dataFinal_Click;
			
			Button btnBuscaCodigo = FindViewById<Button>(DORTATIX.Resource.Id.btn_codigo);
			btnBuscaCodigo.Click += delegate
			{
				RetornaBusca(ENN_TipoFiltroRetorno.CODIGO); 
			};
			
			Button btnBuscaRazao = FindViewById<Button>(DORTATIX.Resource.Id.btn_razaosocial);
			btnBuscaRazao.Click += delegate
			{
				RetornaBusca(ENN_TipoFiltroRetorno.RAZAO); 
			};
			
			Button btnBuscaFantasia = FindViewById<Button>(DORTATIX.Resource.Id.btn_nomefantasia);
			btnBuscaFantasia.Click += delegate
			{
				RetornaBusca(ENN_TipoFiltroRetorno.FANTASIA);
			};
			
			GetFrameLayout(DORTATIX.Resource.Id.fl_view_gp_direitos).Visibility = ViewStates.Visible;
			GetImageButton(DORTATIX.Resource.Id.ib_footer_direitos).Click += delegate
			{
				AbreModuloMensagens(EN_Modulos.RELATORIO_STATUS_PEDIDOS, null);
			};
		}
		
		/// <summary>
		/// Builds the result from the current screen state. The text and both dates are trimmed,
		/// the checkbox value is added, and tipo records which of the three buttons was pressed.
		/// </summary>
		private void RetornaBusca(ENN_TipoFiltroRetorno tipo)
		{
			// Only the code search requires text. The company-name and trade-name searches return
			// even when the field is empty.
			if (tipo == ENN_TipoFiltroRetorno.CODIGO && edt_busca.Text.Trim() == "")
			{
				Ldx_AlertDialog.Alerta("Digite um código para busca!", this);
				edt_busca.RequestFocus();
				return;
			}
		
			Intent intent = new Intent();
			
			intent.PutExtra(INTENT_ES_BUSCA, edt_busca.Text.Trim());
			intent.PutExtra(INTENT_ES_IDF_BUSCA_DATA, ckb_filtraData.Checked);
			intent.PutExtra(INTENT_ES_DATA_INICIAL, btn_dataInicial.Text.Trim());
			intent.PutExtra(INTENT_ES_DATA_FINAL, btn_dataFinal.Text.Trim());
			intent.PutExtra(INTENT_S_TIPO_BUSCA, (int)tipo);

	    	// Result.Ok plus Finish hands the extras back to the activity that started this one
	    	// for a result.
	    	SetResult(Result.Ok, intent);
        	Finish();			 
		}
		
		/// <summary>
		/// Disposes the checkbox, the search field and the two date buttons. The three search
		/// buttons are local to CarregaComponentesVisuais and are not held here.
		/// </summary>
		private void DestroiObjetos()
		{
			DisposeObject(ckb_filtraData);
			DisposeObject(edt_busca); 
			DisposeObject(btn_dataInicial);
			DisposeObject(btn_dataFinal);
		}
	}
}
