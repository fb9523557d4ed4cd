/*
 * Lets the user choose a team (supervisors) and a date range, then builds a billing-goals report
 * as an HTML file in the background and opens it in ACN_Html. Dates are kept only as dd/MM/yyyy
 * text on the two date buttons. Clicking a button parses that text to open a DatePickerDialog, and
 * the dialog callback writes the picked date back. GeraConsulta validates the team and the range,
 * parses both button texts into DateTime values, and passes the team code, start and end to an
 * AST_Generica whose work method GeraResumo writes the file. OnPosPostExecuteAsyncTask checks the
 * returned path and starts the viewer.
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
	[Activity (Label = "Metas de Faturamento",
            WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan,
            ScreenOrientation = ScreenOrientation.Portrait,
            ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
	
	//Classe principal
	public class AC_RelMetasFaturamento : ACN_Base
	{
		#region Atributos
		#endregion
		
		/// <summary>
		/// Team filter; it is read only when the user is a supervisor, otherwise the user's own
		/// team code is used.
		/// </summary>
		private COB_Spinner spn_vendedores;
		/// <summary>
		/// Date buttons whose Text holds the selected date as dd/MM/yyyy; that text is the only
		/// stored copy of each date.
		/// </summary>
		private Button btn_dataInicial;
		private Button btn_dataFinal;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Ciclo de vida.
        protected override void OnResume() 
		{
			base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_METAS_FATURAMENTO);
		}
		#endregion
		
		#region Implementação dos itens de interface.		
		/// <summary>
		/// Rebuilds the date from fixed dd/MM/yyyy positions (characters 6-9 are the year, 3-4 the
		/// month, 0-1 the day), so the dialog opens on the date currently shown.
		/// </summary>
		private void btn_dataInicial_Click(object sender, EventArgs e)
        {            
            DateTime dt = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DatePickerDialog dialog = new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, dt.Year, dt.Month - 1, dt.Day); //Mês retornado pelo componente começa em 0
            dialog.Show();
		}

		private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            DateTime dt = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            DatePickerDialog dialog = new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, dt.Year, dt.Month - 1, dt.Day); //Mês retornado pelo componente começa em 0
            dialog.Show();
		}

		/// <summary>
		/// Writes the picked date back in the same dd/MM/yyyy form that the click handlers and
		/// GeraConsulta parse; e.Date is a DateTime, so no 0-based month correction is applied
		/// here.
		/// </summary>
		private void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
		}

		private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
		}
		#endregion
		
		#region Métodos
        private void IniciaActivity()
        {
            // Logs access with EXECUTAR before the views are loaded; the views must load before
            // the spinner and date buttons are touched, since those fields are assigned in
            // CarregaComponentesVisuais.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_METAS_FATURAMENTO, ENN_AcaoDireito.EXECUTAR);
			CarregaComponentesVisuais();
            GetTextView(Resource.Id.txv_titulo).Text = "Metas de Faturamento";
            PopulaSpinnerVendedores();
			// The default range runs from the first of the current month to today: "01" plus "/MM"
			// plus "/yyyy" gives 01/MM/yyyy.
			btn_dataInicial.Text = "01" + DateTime.Now.Date.ToString("/MM") + DateTime.Now.Date.ToString("/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_METAS_FATURAMENTO, "", this);
        }

        private void CarregaComponentesVisuais()
        {			
			SetContentView(Resource.Layout.lay_rel_metas_faturamento);
			GetFrameLayout(Resource.Id.fly_layoutBase).Visibility = Android.Views.ViewStates.Visible;
			GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_METAS_FATURAMENTO); };			
			spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
			btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
			btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);
            btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);
            GetButton(Resource.Id.btn_gerarConsulta).Click += delegate { GeraConsulta(); };         
						
			AddDisposable(spn_vendedores);
			AddDisposable(btn_dataInicial);
			AddDisposable(btn_dataFinal);
        }
		private void PopulaSpinnerVendedores()
		{
			// Teams supervised by the user, displayed by DSNOME and valued by CDEQP, with the
			// user's own team code preselected.
			spn_vendedores.ConfiguraSpinner(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
            spn_vendedores.SetDisplayColumn("DSNOME");
			spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
		}
        private void GeraConsulta()
        {
         
			// Validation parses the same button texts first and returns false on a reversed range,
			// so only an ordered range reaches the task.
			if(!ValidaCamposObrigatorios()) 
				return;
			
			DateTime dtInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
			DateTime dtFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
			
			// The three Execute arguments reach GeraResumo as param[0], the team code string, and
			// param[1] and param[2], the boxed DateTime values that it casts back.
			new AST_Generica() { OnPosPostExecute = OnPosPostExecuteAsyncTask, 
			                     MetodoExecucao = GeraResumo, 
			                     Context = this, 
			                     ExibeProgressDialog = true }.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo, dtInicial, dtFinal);
		}
		private bool ValidaCamposObrigatorios()
		{
			// The team is required only for supervisors; other users never have the spinner read.
			if(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
			{
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}
					
			DateTime dtInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
			DateTime dtFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
			
			// Only a start date after the end date is rejected; equal dates are accepted as a
			// one-day range, since both values carry no time part.
			if(dtInicial > dtFinal)
			{
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}
			
			return true;
		}
        private Object GeraResumo(Object[] param)
        {
            // The file name in the temp directory is fixed, so each run writes to the same path.
            String caminhoArquivo = MDN_Diretorios.DirTemp + "/metaFaturamento.html";
            String text = String.Empty;

            // Dates are passed as DateTime, not as text; a null or empty result ends the task with
            // an empty string, and so does a failed write below.
            text += MDN_GlobalVars.Usuario.Equipe.GeraConsultaMetasFaturamento(param[0].ToString(), (DateTime)param[1], (DateTime)param[2]);
            if (String.IsNullOrEmpty(text))
                return String.Empty;

            // The UTF-8 content-type meta tag is prepended so the viewer reads accented characters
            // correctly.
            text = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + text;
            if (!Ldx_File.Escreve(caminhoArquivo, text, false))
                return String.Empty;

            return caminhoArquivo;
        }
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // An empty result covers both no data and a failed write in GeraResumo; a non-empty
            // path is still checked on disk before the viewer is opened.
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
			
            // The viewer receives a fixed title, the file path and this module's id as an int.
            Intent it = new Intent(this, typeof(ACN_Html));
            it.PutExtra(ACN_Html.INTENT_E_TITULO, "Metas de Faturamento");
			it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_METAS_FATURAMENTO);
            StartActivity(it);
        }
		#endregion
	}
	#endregion
}
