/*
 * Collects a team, month and goal type for a per-product goals report, builds the report as an
 * HTML file through AST_Generica and opens it in ACN_Html. Creation loads the layout and finds the
 * widgets before the spinners are filled, and hides the team spinner for users who are not
 * supervisors. The consult button validates, then hands the three filter values to AST_Generica.
 * Its worker GeraResumo turns them into a file path, and its completion callback
 * OnPosPostExecuteAsyncTask either reports an empty or failed result or starts the viewer.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using System.Landix;

using Modelo;
using DORTATIX;

namespace Visao
{
	[Activity(WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, 
				ScreenOrientation = ScreenOrientation.Portrait,
				ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
				Label="Metas por Produto")]
	public class AC_RelMetasProduto : ACN_Base
	{
		TextView txv_vendedores;
	
		COB_Spinner spn_vendedores;
		Android.Widget.Spinner spn_mes;
		Android.Widget.Spinner spn_meta;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			IniciaActivity(bundle);
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_META_PRODUTO, null);
		}
		
		/// <summary>
		/// Order matters: CarregaComponentesVisuais sets the content view and assigns every widget
		/// field that the Popula methods and AjustaFiltros dereference.
		/// </summary>
		private void IniciaActivity(Bundle bundle)
		{
			CarregaComponentesVisuais();

			GetTextView(Resource.Id.txv_tituloModuloAtivo).Text = "Metas por Produto";
			
			MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_META_PRODUTO, ENN_AcaoDireito.VISUALIZAR, "");
	
			PopulaSpinnerVendedores();
			PopulaSpinnerMeses();
			PopulaSpinnerMeta();
			
			AjustaFiltros();
		}
		
		private void CarregaComponentesVisuais()
		{
			SetContentView(Resource.Layout.consulta_resumo);
			
			GetFrameLayout(Resource.Id.fly_background).Visibility = ViewStates.Visible;

			GetImageButton(Resource.Id.img_recadosMensagens).Click += (b,c) =>
			{
				AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_META_PRODUTO, null);
			};	
			
			txv_vendedores = (TextView)FindViewById(Resource.Id.txv_vendedores);
			spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_consulta_resumo_vendedores);
			spn_mes = GetSpinner(Resource.Id.spn_consulta_resumo_mes);
			spn_meta = GetSpinner(Resource.Id.spn_consulta_resumo_meta);
			
			Button btn_consulta = GetButton(Resource.Id.btn_consulta_resumo_consultar);
			btn_consulta.Click += (b,c) =>
			{
				GeraConsultaMetasProduto();
			};
			
			AddDisposable(txv_vendedores);
			AddDisposable(spn_vendedores);
			AddDisposable(spn_mes);
			AddDisposable(spn_meta);
		}
		
		private void PopulaSpinnerVendedores()
		{
			Ldx_DbDataTable dtbTable = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
			
			spn_vendedores.ConfiguraSpinner(this, Resource.Layout.spinner_layout, Resource.Layout.spinner_dropdown_layout, dtbTable);
			spn_vendedores.SetDisplayColumn("DSNOME");
			spn_vendedores.SetValueColumn("CDEQP");
			spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
		}
		
		private void PopulaSpinnerMeses()
		{
			var adapter = new ArrayAdapter<String>(this, Resource.Layout.spinner_layout, Resources.GetStringArray(Resource.Array.meses_array));
			adapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_layout);  
			adapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_layout);  
			spn_mes.Adapter = adapter;
			// Months are zero-indexed in the spinner, so the current month number minus 1 selects
			// it; month 3 selects position 2. GeraConsultaMetasProduto adds the 1 back.
			spn_mes.SetSelection(DateTime.Now.Month-1);
		}
		
		private void PopulaSpinnerMeta()
		{
			var adapter = new ArrayAdapter<String>(this, Resource.Layout.spinner_layout, Resources.GetStringArray(Resource.Array.meta_array));
			adapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_layout);  
			adapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_layout);  
			spn_meta.Adapter = adapter;
			spn_meta.SetSelection(0);
		}
		
		/// <summary>
		/// Non-supervisors query only their own team, so the team label and spinner are removed
		/// from the layout. ValidaCamposObrigatorios likewise checks that spinner only for
		/// supervisors.
		/// </summary>
		private void AjustaFiltros()
		{	
			if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
				txv_vendedores.Visibility = ViewStates.Gone;
				spn_vendedores.Visibility = ViewStates.Gone;
			}
		}
		
		private Boolean ValidaCamposObrigatorios()
		{		
			if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
			{
				Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Sends three parameters in the fixed order that GeraResumo reads by index. These are the
		/// team code (the spinner value for supervisors, otherwise the user's own code), the
		/// 1-based month, and the goal spinner position counted from 0.
		/// </summary>
		private void GeraConsultaMetasProduto()
		{
		    if (!ValidaCamposObrigatorios())
		        return;
		
			new AST_Generica()
				{
					OnPosPostExecute = OnPosPostExecuteAsyncTask,
					MetodoExecucao = GeraResumo,
					Context = this,
					ExibeProgressDialog = true
				}.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo,
						  spn_mes.SelectedItemPosition+1,
						  spn_meta.SelectedItemPosition);
		}
		
		/// <summary>
		/// Returns the written file path, or an empty string when the query yields nothing or the
		/// write fails. Month and goal are converted to Int16 through their text.
		/// </summary>
		private object GeraResumo(object[] param)
		{
			String arquivo = MDN_Diretorios.DirTemp + "/metaProduto.html";
			
			String nomeArq = string.Empty;
			// Appending to an empty string turns a null result into "", so the check below covers
			// both cases.
			nomeArq += MDN_GlobalVars.Usuario.Equipe.GeraConsultaMetasProduto(param[0].ToString(), Convert.ToInt16(param[1].ToString()), Convert.ToInt16(param[2].ToString()));
			
			if (string.IsNullOrEmpty(nomeArq))
				return string.Empty;
			
			// Prepends a UTF-8 charset meta tag so the viewer decodes the report text as UTF-8.
			nomeArq = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + nomeArq;
			
			if (!Ldx_File.Escreve(arquivo, nomeArq, false))
				return string.Empty;
				
			return arquivo;
		}
		
		/// <summary>
		/// An empty result means GeraResumo found no data or could not write the file. A non-empty
		/// path is still checked on disk before ACN_Html is started with the title, path and module
		/// id.
		/// </summary>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
		{
			if (result.ToString() == "")
			{
				Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
				return;
			}

			if (!Ldx_File.Existe(result.ToString()))
			{
				Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
				return;
			}

            Intent intent = new Intent(this, typeof(ACN_Html));
            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Metas por Produto");
            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            intent.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.ADMIN_VENDA_META_PRODUTO);
            StartActivity(intent);
			if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
				CancelaAbertura();
		}
	}
}
