/*
 * Android screen that produces an HTML report of invoiced sales and returns, filtered by date
 * range, seller team and client, with an optional client-titles flag. IniciaActivity sets up the
 * views, fills the seller and client spinners and seeds both dates with today.
 * PopulaSpinnerVendedores also builds _codEquipesSupervisor, a quoted list of every supervised
 * team code. GeraConsulta uses that list when "-1" is selected and otherwise sends a single quoted
 * code. The query itself runs in the background via AST_Generica: GeraResumo writes the result to
 * a temp file and OnPosPostExecuteAsyncTask opens it in ACN_Html.
 */
using System;
using System.Data;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Modelo;
using DORTATIX;


namespace Visao
{
    /// <summary>
    /// The activity handles orientation and keyboard-hidden changes itself, so it is not recreated
    /// on rotation and field state such as the team-code list persists.
    /// </summary>
    [Activity(Label = "Relatórios", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.SensorPortrait, ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
    public class AC_RelVendasDevolucoesFaturadas : ACN_Base
    {
        /// <summary>
        /// Filled in PopulaSpinnerVendedores and read by GeraConsulta only when the seller value is
        /// "-1".
        /// </summary>
        string _codEquipesSupervisor = "";
        private COB_Spinner spn_vendedores;
        private COB_Spinner spn_clientes;

        private CheckBox ckb_titulosCliente;

        private Button btn_dataInicial;
        private Button btn_dataFinal;

        private Ldx_DbDataTable _DTVENDEDORES;
        private Ldx_DbDataTable _DTCLIENTES;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Eventos
        private void btn_dataInicial_Click(object sender, System.EventArgs e)
        {
            // Parses the date caption by position and subtracts one from the month because
            // DatePickerDialog months start at zero.
            new  DatePickerDialog(this,dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2))).Show();
        }

        private void btn_dataFinal_Click(object sender, System.EventArgs e)
        {
            new DatePickerDialog(this,dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2))).Show();
        }


        void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Rewrites the caption in the exact dd/MM/yyyy format that the positional parsing
            // depends on.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }
        #endregion

        #region Eventos Acitvity
        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread-message indicator on every resume, including the return from
            // the HTML viewer.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_DEVOLUCOES, null);
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Inicia a activity
        /// </summary>
        private void IniciaActivity()
        {
            int passo = -1;

            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_titModulo).Text = "Vendas e Devoluções Faturadas";

            // The vendors spinner is filled first, which also builds the team-code list that
            // GeraConsulta relies on.
            PopulaSpinnerVendedores();
            PopulaSpinnerClientes();

            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            ACN_Mensagem.ExibeMensagensSeNecessario((EN_Modulos)passo, "", this);
        }


        /// <summary>
        /// Carrega os componentes visuais da tela.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // The content view must be set before the FindViewById lookups below.
            SetContentView(Resource.Layout.AC_RelVendasDevolucoesAFaturar);

            GetFrameLayout(Resource.Id.fle_mensagens).Visibility = ViewStates.Visible;

            GetImageButton(Resource.Id.imb_mensagens).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.REL_DEVOLUCOES);
            };

            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            spn_clientes = FindViewById<COB_Spinner>(Resource.Id.spn_clientes);

            ckb_titulosCliente = FindViewById<CheckBox>(Resource.Id.ckb_titulosCliente);

            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);

            this.btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            this.btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);

            // The consult button goes through validation in GeraConsulta before any query runs.
            GetButton(Resource.Id.btn_relConsultar).Click += delegate
            {
                GeraConsulta();
            };

            AddDisposable(spn_vendedores);
            AddDisposable(spn_clientes);
            AddDisposable(ckb_titulosCliente);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
        }

        /// <summary>
        /// Popula spinner de vendedores
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            Ldx_DbDataTable dtb_tit = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);

            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.COB_SpinnerItemSelected, Resource.Layout.COB_SpinnerItem, dtb_tit);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            // The user's own team code is preselected, so the seller check normally passes without
            // any user action.
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);



            // Non-supervisors cannot change the seller, so their reports stay on their own team.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                spn_vendedores.Enabled = false;
            }

            // Each row appends ", 'code'". For codes A and B the text becomes ", 'A', 'B'", and
            // Substring(1) then drops the leading comma to give " 'A', 'B'".
            foreach (DataRow Row in dtb_tit.DataSource.Rows)
            {
                _codEquipesSupervisor = _codEquipesSupervisor + ", '" + Row["CDEQP"].ToString() + "'";
            }

            _codEquipesSupervisor = _codEquipesSupervisor.Substring(1);
        }

        /// <summary>
        /// Popula spinner de clientes.
        /// </summary>
        private void PopulaSpinnerClientes()
        {
            // No initial client is selected; GeraConsulta maps the resulting value into the client
            // filter.
            Ldx_DbDataTable dtb_tit = new MD_Cliente().SelecionaTodosClientes(true, true);

            spn_clientes.ConfiguraSpinner(this, Resource.Layout.COB_SpinnerItemSelected, Resource.Layout.COB_SpinnerItem, dtb_tit);
            spn_clientes.SetDisplayColumn("DSRAZ");
            // DSRAZ is shown and CDCL is the value read back by GetSelectedValue.
            spn_clientes.SetValueColumn("CDCL");
        }

        /// <summary>
        /// Método que valida se os componentes obrigatórios foram preenchidos.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this);
                return false;
            }

            // The client-titles option requires a client to be chosen.
            if (ckb_titulosCliente.Checked && (!spn_clientes.IsSelected()))
            {
                Ldx_AlertDialog.Alerta("Para exibir os títulos do cliente é necessário a seleção de um cliente!", this);
                return false;
            }

            // A seller must be selected even when the spinner is disabled for non-supervisors.
            if (!spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Realiza consulta de acordo com as condições.
        /// </summary>
        private void GeraConsulta()
        {
            if (!ValidaCamposObrigatorios())
                return;

            string codEquipes = "";
            string codClientes = "-1";
            // A seller value of "-1" sends the full supervised list. Any other value becomes one
            // quoted code, so B becomes 'B'.
            if (spn_vendedores.GetSelectedValue() == "-1")
            {
                codEquipes = _codEquipesSupervisor;
            }
            else
            {
                codEquipes = "'" + spn_vendedores.GetSelectedValue() + "'";
            }

            // Client filter trace: a position above zero with a value other than "-1" gives a
            // quoted code like 'C'. Otherwise an empty value gives "". Anything else leaves the
            // default "-1".
            if ((spn_clientes.SelectedItemPosition > 0) && (spn_clientes.GetSelectedValue() != "-1"))
            {
                codClientes = "'" + spn_clientes.GetSelectedValue() + "'";
            }
            else if (spn_clientes.GetSelectedValue() == "")
            {
                codClientes = "";
            }

            // Execute arguments are start, end, team list, client filter and flag. GeraResumo
            // reads them by index 0–4 and reorders them for the query call, so changing this order
            // breaks its casts.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2))), new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2))), codEquipes, codClientes, ckb_titulosCliente.Checked);
        }

        /// <summary>
        /// Gera resumo do relatório.
        /// </summary>
        private object GeraResumo(object[] param)
        {
            // Every run writes the same file name in the temp directory.
            string nomeArquivo = MDN_Diretorios.DirTemp + @"/resumo_relvendasdevfat.html";
            string conteudoArquivo = string.Empty;
            // The query receives the team list first, then the dates, the client filter and the
            // titles flag.
            conteudoArquivo = MDN_GlobalVars.Usuario.Equipe.GeraConsultaVendaDevolucoesFaturadas(param[2].ToString(), (DateTime)param[0], (DateTime)param[1], param[3].ToString(), (bool)param[4]);

            // An empty result returns "", which the callback reports as "no data".
            if (string.IsNullOrEmpty(conteudoArquivo))
                return string.Empty;

            conteudoArquivo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + conteudoArquivo;
            // A failed write also returns "" and leads to the same no-data alert.
            if (!Ldx_File.Escreve(nomeArquivo, conteudoArquivo, false))
                return string.Empty;

            return nomeArquivo;
        }

        /// <summary>
        /// Rotina que será acionada após executar o Asynctask do botão e relResumo
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // Any non-empty value is treated as the path of the generated file.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false);
                return;
            }

            // Checks that the file exists before opening the viewer, and alerts if it is missing.
            if (!Ldx_File.Existe(result.ToString()))
            {
                Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false);
                return;
            }

            Intent intent = new Intent(this, typeof(ACN_Html));
            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Vendas e Devoluções Faturadas");
            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            // The module id is passed as an int so the viewer can associate the report with
            // REL_DEVOLUCOES.
            intent.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DEVOLUCOES);
            StartActivity(intent);
        }
        #endregion
    }
}
