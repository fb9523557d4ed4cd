/*
 * Lets the user pick a team (supervisors only), a month and a campaign type, then builds a monthly
 * campaign report as an HTML file in the background and opens it in ACN_Html. OnCreate runs
 * IniciaActivity, which loads the layout and view fields first, then fills the three spinners and
 * hides the team filter for non-supervisors. The report button validates the input, then starts an
 * AST_Generica whose three Execute arguments are read by GeraHtml as param[0], param[1] and
 * param[2]. GeraHtml returns either a file path or an empty string, and OnPosPostExecuteAsyncTask
 * checks that value before starting the viewer.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Modelo;
using Visao;
using Android.Content.Res;
using DORTATIX;


namespace Visao
{
	#region Activity principal
	//Atributos da activity principal	
    [Activity(Label = "Campanhas Mensais",
            WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan,
            ScreenOrientation = ScreenOrientation.Portrait,
            ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]	
	
	//Classe principal
	public class AC_RelCampanhasMensais : ACN_Base
	{
		#region Atributos		
		#endregion
		/// <summary>
		/// Label and spinner of the team filter; AjustaFiltros hides both when the user is not a
		/// supervisor.
		/// </summary>
		private TextView txv_vendedores;
        private COB_Spinner spn_vendedores;
		/// <summary>
		/// Month spinner; position 0 is the first entry of the Meses array, and the position plus
		/// one is sent as the month number.
		/// </summary>
		private Spinner spn_mes;
        /// <summary>
        /// Campaign type spinner; its position is sent to the query and also picks the report
        /// title.
        /// </summary>
        private Spinner spn_tipoCampanha;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			IniciaActivity(bundle);
        }

        #region Ciclo de vida.
        protected override void OnResume() 
		{
			base.OnResume();
            // Refreshes the unread-message indicator each time the screen comes back to the front.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CAMPANHAS_MENSAIS);
		}
		#endregion
		
		#region Implementação dos itens de interface.
		#endregion
		
		#region Métodos
		private void IniciaActivity(Bundle bundle)
		{
			// Must run first, because the spinner and text view fields used by the later steps are
			// assigned here.
			CarregaComponentesVisuais();
            GetTextView(Resource.Id.txv_titulo).Text = "Campanhas Mensais";
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CAMPANHAS_MENSAIS, ENN_AcaoDireito.VISUALIZAR);
			PopulaSpinnerVendedores();
			PopulaSpinnerMeses();
            PopulaSpinnerTipoCampanha();
			AjustaFiltros();
		}
		
        private void CarregaComponentesVisuais()
        {			
			SetContentView(Resource.Layout.lay_rel_campanhas_mensais);
			GetFrameLayout(Resource.Id.fly_layoutBase).Visibility = Android.Views.ViewStates.Visible;
			GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_CAMPANHAS_MENSAIS); };			
			txv_vendedores = FindViewById<TextView>(Resource.Id.txv_vendedores);
			spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
			spn_mes = GetSpinner(Resource.Id.spn_mes);
            spn_tipoCampanha = GetSpinner(Resource.Id.spn_tipoCampanha);
			GetButton(Resource.Id.btn_gerarConsulta).Click += delegate { GeraConsultaCampanhasMensais(); };
						
			AddDisposable(txv_vendedores);
			AddDisposable(spn_vendedores);
			AddDisposable(spn_mes);
            AddDisposable(spn_tipoCampanha);			
        }
		
		private void PopulaSpinnerVendedores()
		{
            // Teams supervised by the current user, with DSNOME shown and CDEQP used as the value;
            // the user's own team code is preselected.
            Ldx_DbDataTable dtVendedores = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            spn_vendedores.ConfiguraSpinner(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, dtVendedores);
			spn_vendedores.SetDisplayColumn("DSNOME");
			spn_vendedores.SetValueColumn("CDEQP");
			spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
		}
		
		private void PopulaSpinnerMeses()
		{
			ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, this.Resources.GetStringArray(Resource.Array.Meses));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            
			spn_mes.Adapter = adapter;
            // Month is 1-based and spinner positions are 0-based, so in March (month 3) position 2
            // is preselected.
            spn_mes.SetSelection(DateTime.Now.Month - 1);
		}

        private void PopulaSpinnerTipoCampanha()
        {
            ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, this.Resources.GetStringArray(Resource.Array.TipoCampanha));
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            spn_tipoCampanha.Adapter = adapter;
            spn_tipoCampanha.SetSelection(0);
        }
		
		private void AjustaFiltros()
		{
			// Non-supervisors see only their own data, so the team filter is hidden; validation
			// and the query then use the user's own team code instead of the spinner.
			if(!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
			{
                txv_vendedores.Visibility = ViewStates.Gone;
                spn_vendedores.Visibility = ViewStates.Gone;
			}
		}

        private bool ValidaCamposObrigatorios()
		{
            // The team check applies only to supervisors, because for other users the spinner is
            // hidden and never read.
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}
			
			return true;
		}

        private void GeraConsultaCampanhasMensais()
        {
			if(!ValidaCamposObrigatorios()) 
				return;

            // Runs GeraHtml in the background with a progress dialog. The arguments are the team
            // code, the month number (spinner position plus one, so position 2 sends 3) and the
            // campaign type position, which arrive as param[0], param[1] and param[2].
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraHtml,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo, (spn_mes.SelectedItemPosition + 1), spn_tipoCampanha.SelectedItemPosition);
        }

        private Object GeraHtml(Object[] param)
        {	
            // The file name in the temp directory is fixed, so every run writes to the same path.
            String caminhoArquivo = MDN_Diretorios.DirTemp + "/campanhasMensais.html";
			String text = String.Empty;

            // Month and type arrive as objects and are converted to Int16 through their string
            // form; a null or empty query result ends the task with an empty string.
            text += MDN_GlobalVars.Usuario.Equipe.GeraConsultaCampanhasMensais(param[0].ToString(), Convert.ToInt16(param[1].ToString()),Convert.ToInt16(param[2].ToString()));
			if(String.IsNullOrEmpty(text))
				return String.Empty;
			
			// Prepends a UTF-8 content-type meta tag so the viewer decodes accented text
			// correctly.
			text = @"<meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />" + text;
            // A failed write is reported the same way as no data, with an empty string.
            if (!Ldx_File.Escreve(caminhoArquivo, text, false))
				return String.Empty;
			
			return caminhoArquivo;
        }
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // An empty result means GeraHtml produced no file path; a returned path is still
            // checked on disk before the viewer is opened.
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
            Intent it = new Intent(this, typeof(ACN_Html));

            // The title follows the type spinner's position at callback time: 0 gives the plain
            // title, 1 gives the product-group title, and any other position gives the supplier
            // title.
            if (spn_tipoCampanha.SelectedItemPosition == 0)
                it.PutExtra(ACN_Html.INTENT_E_TITULO, "Campanhas Mensais");
            else if (spn_tipoCampanha.SelectedItemPosition == 1)
                it.PutExtra(ACN_Html.INTENT_E_TITULO, "Campanhas Mensais Por Grupo de Produtos");
            else
                it.PutExtra(ACN_Html.INTENT_E_TITULO, "Campanhas Mensais Por Fornecedor");

            it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_CAMPANHAS_MENSAIS);
            StartActivity(it);
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                CancelaAbertura();
        }
		#endregion
	}
	#endregion
}
