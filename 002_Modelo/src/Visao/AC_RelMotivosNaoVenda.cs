/*
 * Gathers a date range, a team and optionally a client for a no-sale reasons query. It then either
 * writes an HTML report opened in ACN_Html or builds a result string handed to
 * ACN_PosicionamentoMapa. The date buttons' text, kept as dd/MM/yyyy, is the only store of the
 * chosen dates and is parsed back wherever a date is needed. Chosen team and client codes become
 * quoted SQL literals, and the team value "-1" is replaced by the list of all supervised teams
 * built when the spinner was filled. Both buttons go through GeraConsulta and one AST_Generica
 * callback that branches on the task id.
 */
using System;
using System.Data;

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
				Label="Motivos de Não Venda")]
	public class AC_RelMotivosNaoVenda : ACN_Base
	{
		COB_Spinner   spn_vendedores;
		COB_Spinner   spn_clientes;
		Button btn_dataInicial;
		Button btn_dataFinal;
		
		/// <summary>
		/// Comma-separated, quoted CDEQP codes of every team in the vendor spinner's table.
		/// PopulaSpinnerVendedores fills it once, and it is used when the selection is "-1".
		/// </summary>
		string _codEquipesSupervisor = "";

		/// <summary>
		/// Task ids given to AST_Generica. OnPosPostExecuteAsyncTask compares against them to
		/// decide whether the result is a file path or a one-element array for the map.
		/// </summary>
		private enum EN_IdAsyncTask { RELATORIO = 0, MAPA = 1 };
				
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			IniciaActivity();
		}
	
		/// <summary>
		/// Opens the picker on the date shown: characters 6-9 are the year, 3-4 the month and 0-1
		/// the day. The month is reduced by 1 because DatePickerDialog counts months from 0.
		/// </summary>
		private void btn_dataInicial_Click(object sender, EventArgs e)
		{
			new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6,4)), int.Parse(btn_dataInicial.Text.Substring(3,2)) - 1, 
										int.Parse(btn_dataInicial.Text.Substring(0,2))).Show();
		}
			
		private void btn_dataFinal_Click(object sender, EventArgs e)
		{
			new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6,4)), int.Parse(btn_dataFinal.Text.Substring(3,2)) - 1, 
										int.Parse(btn_dataFinal.Text.Substring(0,2))).Show();
		}
				
		/// <summary>
		/// Writing the picked date back as dd/MM/yyyy keeps the button text readable by the fixed
		/// substring offsets used elsewhere.
		/// </summary>
		void dtp_dataInicial_TimePickerCallback (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
		}
		
		void dtp_dataFinal_TimePickerCallback (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_MTV_NAO_VENDA, null);
		}		
		
		private void IniciaActivity()
		{  
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_MTV_NAO_VENDA, ENN_AcaoDireito.EXECUTAR, "");

			CarregaComponentesVisuais();

			GetTextView(Resource.Id.txv_tituloModuloAtivo).Text = "Motivos de Não Venda";
			
			PopulaSpinnerVendedores();
			PopulaSpinnerClientes();
	
			ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_MTV_NAO_VENDA, "", this);
		}
		
		private void CarregaComponentesVisuais()
		{
			SetContentView(Resource.Layout.rel_motivos_nao_venda);
			GetFrameLayout(Resource.Id.fly_background).Visibility = ViewStates.Visible;
			
			spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
			spn_clientes = FindViewById<COB_Spinner>(Resource.Id.spn_clientes);
			btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
			btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);
			
			// Both dates start as today, so a first query covers only the current day.
			btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
			btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
			
			btn_dataInicial.Click += btn_dataInicial_Click;
			btn_dataFinal.Click += btn_dataFinal_Click;
			
			Button btn_consulta = GetButton(Resource.Id.btn_consulta);
			btn_consulta.Click += (b,c) =>
			{
				GeraConsulta((int)EN_IdAsyncTask.RELATORIO);
			};
			
			Button btn_mapa = GetButton(Resource.Id.btn_mapa);
			btn_mapa.Click += (b,c) =>
			{
				GeraConsulta((int)EN_IdAsyncTask.MAPA);
			};	
			
			GetImageButton(Resource.Id.img_recadosMensagens).Click += (b,c) =>
			{
				AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_MTV_NAO_VENDA, null);
			};
			
			AddDisposable(spn_vendedores);
			AddDisposable(spn_clientes);
			AddDisposable(btn_dataInicial);
			AddDisposable(btn_dataFinal);
		}

		private void PopulaSpinnerVendedores()
	    {
			Ldx_DbDataTable dtbTable = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
			
			spn_vendedores.ConfiguraSpinner(this, Resource.Layout.spinner_layout, Resource.Layout.spinner_dropdown_layout, dtbTable);
			spn_vendedores.SetDisplayColumn("DSNOME");
			spn_vendedores.SetValueColumn("CDEQP");
			spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
			
			// Non-supervisors are locked to their own team when the profile parameter
			// IdfFiltroRelPedidosAnteriores is "0".
			if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && MDN_GlobalVars.ParametrosPerfil.IdfFiltroRelPedidosAnteriores == "0")
				spn_vendedores.Enabled = false;
			
			// Builds the list by appending ", 'X'" for each row and then dropping the first
			// character. Teams A and B give ", 'A', 'B'", which becomes " 'A', 'B'".
			foreach (DataRow dtrEquipe in dtbTable.DataSource.Rows)
			{
				_codEquipesSupervisor +=  ", " + LiteralSql(dtrEquipe["CDEQP"].ToString());
			}
			_codEquipesSupervisor = _codEquipesSupervisor.Substring(1);
	    }
		
		/// <summary>
		/// Quotes a value as an SQL string literal by wrapping it in single quotes and doubling any
		/// quote inside, so d'agua becomes 'd''agua'. Null becomes ''.
		/// </summary>
		private static string LiteralSql(string valor)
		{
			return "'" + (valor ?? string.Empty).Replace("'", "''") + "'";
		}
		
		private void PopulaSpinnerClientes()
	    {
			Ldx_DbDataTable dtbClientes = null;
			
			dtbClientes = new MD_Cliente().SelecionaClientesRelatorioMotivosNaoVenda(false, true);
			
			spn_clientes.ConfiguraSpinner(this, Resource.Layout.spinner_layout, Resource.Layout.spinner_dropdown_layout, dtbClientes);
			spn_clientes.SetDisplayColumn("DSRAZ");
			spn_clientes.SetValueColumn("CDCL");
	    }
		
		private Boolean ValidaCamposObrigatorios()
	    {
		    // Rejects a start date after the end date (equal dates pass) and an unselected team.
		    // The client is optional.
		    DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6,4)), int.Parse(btn_dataInicial.Text.Substring(3,2)), int.Parse(btn_dataInicial.Text.Substring(0,2)));
		    DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6,4)), int.Parse(btn_dataFinal.Text.Substring(3,2)), int.Parse(btn_dataFinal.Text.Substring(0,2)));
			
			if (dataInicial > dataFinal)
			{
				Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}
			
			if (!spn_vendedores.IsSelected())
			{
				Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
				return false;
			}

			return true;
		}
		
		private void GeraConsulta(int asyncID)
		{
		    if (!ValidaCamposObrigatorios())
		        return;
			
			string codVendedores = "";
			// "-1" stays unquoted and means no client filter. It is replaced only when a client
			// other than position 0 or value "-1" is chosen.
			string codClientes = "-1";
			
			// A team value of "-1" expands to all supervised teams; any other selection becomes a
			// single quoted code.
			if (spn_vendedores.SelectedItemPosition >= 0 && spn_vendedores.GetSelectedValue() == "-1")
			{
				codVendedores = _codEquipesSupervisor;
			}
			else
			{
				codVendedores = LiteralSql(spn_vendedores.GetSelectedValue());
			}
			
			if (spn_clientes.SelectedItemPosition > 0 && spn_clientes.GetSelectedValue() != "-1")
			{
				codClientes = LiteralSql(spn_clientes.GetSelectedValue());
			}
			
			AST_Generica ast = new AST_Generica();
			ast.OnPosPostExecute = OnPosPostExecuteAsyncTask;
			if (asyncID == (int)EN_IdAsyncTask.RELATORIO)
			{
				ast.MetodoExecucao =  GeraResumo;
			}
			else
			{
				ast.MetodoExecucao = this.GeraMapa;
			}
			ast.ID = asyncID;
			ast.Context = this;
			ast.ExibeProgressDialog = true;
			
		    // The dates are parsed again from the button text. They are passed with the codes in
		    // the order both workers read them: start, end, teams, clients.
		    DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6,4)), int.Parse(btn_dataInicial.Text.Substring(3,2)), int.Parse(btn_dataInicial.Text.Substring(0,2)));
		    DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6,4)), int.Parse(btn_dataFinal.Text.Substring(3,2)), int.Parse(btn_dataFinal.Text.Substring(0,2)));
			ast.Execute(dataInicial, dataFinal, codVendedores, codClientes);
		}
		
		/// <summary>
		/// Returns the written HTML file path, or an empty string when the query returns nothing or
		/// the file cannot be written. The charset meta tag is prepended before writing.
		/// </summary>
		private object GeraResumo(object[] param)
		{
			String arquivo = MDN_Diretorios.DirTemp + "/resumo_relmtvnaovenda.html";
			
			String str1 = string.Empty;
			str1 = MDN_GlobalVars.Usuario.Equipe.GeraConsultaMotivosNaoVenda((DateTime)param[0], (DateTime)param[1], param[2].ToString(), param[3].ToString());
			
			if (string.IsNullOrEmpty(str1))
				return string.Empty;
			
			str1 = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + str1;
			
			if (!Ldx_File.Escreve(arquivo, str1, false))
				return string.Empty;
			
			return arquivo;			
		}
		
		/// <summary>
		/// Returns the trimmed query result wrapped in a one-element array, which the completion
		/// callback unwraps at index 0.
		/// </summary>
		private object[] GeraMapa(object[] param)
		{
			String strMapa = "";
			strMapa = MDN_GlobalVars.Usuario.Equipe.GeraConsultaMapaMotivosNaoVenda((DateTime)param[0], (DateTime)param[1], param[2].ToString(), param[3].ToString());
			
			return new object[] { strMapa.Trim() };
		}
		
		/// <summary>
		/// An empty string result triggers the no-data alert. After that, a report result is
		/// checked on disk before ACN_Html opens. A map result is cast back to an array, and its
		/// first item goes to the map screen.
		/// </summary>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
		{
			if (result.ToString() == "")
			{
				Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
				return;
			}
			
			if (idAsyncTask == (int)EN_IdAsyncTask.RELATORIO)
			{
				if (!Ldx_File.Existe(result.ToString()))
				{
					Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
					return;
				}

	            Intent intent = new Intent(this, typeof(ACN_Html));
	            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Motivos de Não Venda");
	            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
	            StartActivity(intent);
			}
			else
			{
				AbreActivityMapa(((object[])result)[0].ToString());
			}
		}
		
		private void AbreActivityMapa (String selectExecutado)
		{
			Intent activity = new Intent (this, typeof (ACN_PosicionamentoMapa));

			// The string built by GeraMapa travels as the INTENT_E_SQLEXECUTADO extra.
			activity.PutExtra (ACN_PosicionamentoMapa.INTENT_E_SQLEXECUTADO, selectExecutado);
			StartActivity(activity);
		}
	}
}
