/*
 * Builds a debit/credit report as an HTML file for a date range and a team, then opens it in
 * ACN_Html. The filter screen works like the cuts report: dates are held as dd/MM/yyyy text on two
 * buttons, and only supervisors see and must fill the team spinner. GeraConsultaDebitoCredito
 * validates the filters and resolves the team code. It then starts an AST_Generica task whose work
 * method, GeraResumoDebitoCredito, writes the HTML to a temporary file and returns its path, or an
 * empty string. OnPosPostExecuteAsyncTask receives that result, shows an alert when it is empty or
 * the file is absent, and otherwise opens the viewer.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Locations;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Activity que concentra a geração de relatório de Débito/Crédito
    /// </summary>
    [Activity(Label = "Débito/Crédito", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_RelDebitoCredito : ACN_Base
    {
        # region Controles

        private TextView txv_vendedores;
        private COB_Spinner spn_vendedores;
        /// <summary>
        /// Holds the chosen date as dd/MM/yyyy text, which all parsing below relies on.
        /// </summary>
        private Button btn_dataInicial;
        private Button btn_dataFinal;
        private ListView ltv_debitoCredito;
        private ViewFlipper vfl_principal;
        private TextView txv_valorTotalTabela;
        private TextView txv_valorTotalVenda;
        private TextView txv_valorTotalDiferenca;
        private TextView txv_valorSaldoDebCred;
        Ldx_DbDataTable debitoCredito;
        /// <summary>
        /// Rebuilt from the resolved team code on every query.
        /// </summary>
        MD_Equipe _equipe;

        #endregion

        #region Eventos

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_DEBITO_CREDITO, null);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        private void btn_dataInicial_Click(object sender, EventArgs e)
        {
            // Month index is reduced by one because DatePickerDialog counts months from zero.
            var dataPicker = new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            dataPicker.Show();
        }

        private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            var dataPicker = new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            dataPicker.Show();
        }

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

        private void IniciaActivity(Bundle bundle)
        {
            // Must run first, since it sets the layout and assigns the control fields used below.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_moduloPrincipal).Text = "Débito/Crédito";

            // Grava Log de visualização do módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DEBITO_CREDITO, ENN_AcaoDireito.VISUALIZAR, "");

            // Today's date gives the pickers and validation parseable text before any user change.
            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            PopulaSpinnerVendedores();
            AjustaFiltros();
        }

        /// <summary>
        /// Método responsável por carregar os componentes visuais
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // Instancia os componentes de tela
            SetContentView(Resource.Layout.AC_RelDebitoCredito);

            GetFrameLayout(Resource.Id.fyl_barraSuperior).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imv_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_DEBITO_CREDITO, null); };

            // Instancia os componentes
            txv_vendedores = FindViewById<TextView>(Resource.Id.txv_vendedores);
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);

            btn_dataInicial.Click += btn_dataInicial_Click;
            btn_dataFinal.Click += btn_dataFinal_Click;

            GetButton(Resource.Id.btn_consulta).Click += delegate { GeraConsultaDebitoCredito(); };

            // Adiciona componentes para liberar da memoria
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
            AddDisposable(txv_vendedores);
            AddDisposable(spn_vendedores);
        }

        /// <summary>
        /// Popula spinner de vendedores.
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // Feeds the spinner with DSNOME as display and CDEQP as value, preselecting the user's
            // own team code.
            Ldx_DbDataTable dt = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.support_simple_spinner_dropdown_item_adp_equipes, Resource.Layout.support_simple_spinner_dropdown_adp_equipes, dt);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        /// <summary>
        /// Aplica ajustes do campo de vendedores
        /// </summary>
        private void AjustaFiltros()
        {
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                txv_vendedores.Visibility = ViewStates.Gone;
                spn_vendedores.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Método que valida os campos obrigatórios
        /// </summary>
        /// <returns>Objeto <see cref="bool"/> representando true para válido e false para inválido</returns>
        private bool ValidaCamposObrigatorios()
        {
            // DateTime months start at 1, so no adjustment here; a start later than the end fails
            // validation.
            DateTime dki = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dkf = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            if (dki > dkf)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Método que pega os paramêtros da tela e gera a consulta
        /// </summary>
        private void GeraConsultaDebitoCredito()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // Defaults to the user's own team; supervisors use the spinner's selected value
            // instead.
            string codigo = MDN_GlobalVars.Usuario.Equipe.Codigo;
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                codigo = spn_vendedores.GetSelectedValue();

            _equipe = new MD_Equipe(codigo);

            // The dates are parsed again into DateTime values because the background task expects
            // DateTime objects, not text.
            DateTime dki = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dkf = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            // Execute passes dki, dkf and codigo in that order, matching the casts in
            // GeraResumoDebitoCredito as param[0], param[1] and param[2]. OnPosPostExecute then
            // receives the method's return value.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumoDebitoCredito,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(dki, dkf, codigo);
        }

        /// <summary>
        /// Método que gera resumo de DebitoCredito
        /// </summary>
        /// <param name="param">Parametros passados como: param[0] -> Data inicial, param[1] -> Data final , param[2] -> vendedor</param>
        /// <returns>Caminho do arquivo a ser aberto, em caso de erro, <see cref="string"/> vazio</returns>
        private object GeraResumoDebitoCredito(object[] param)
        {
            // Fixed file name in the temporary directory, so every debit/credit report is written
            // to the same path.
            string caminhoArquivo = MDN_Diretorios.DirTemp + "/resumo_reldebitocredito.html";
            string conteudo = string.Empty;
            // The team code arrives as param[2] and is converted back to a string for the query.
            conteudo += MDN_GlobalVars.Usuario.Equipe.GeraConsultaDebitoCredito((DateTime)param[0], (DateTime)param[1], param[2].ToString());
            
            // An empty query result becomes an empty string, which the callback reports as no
            // data.
            if (string.IsNullOrEmpty(conteudo))
                return string.Empty;

            // Prepending a UTF-8 charset meta tag lets the HTML viewer decode accented text
            // correctly.
            conteudo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + conteudo;
            // A failed write also returns an empty string, so the callback shows the same no-data
            // alert as an empty query.
            if (!Ldx_File.Escreve(caminhoArquivo, conteudo, false))
                return string.Empty;

            return caminhoArquivo;
        }

        /// <summary>
        /// Método de callback chamado após a conclusão da async task
        /// </summary>
        /// <param name="idAsyncTask"> Parametro que identifica a récem task finalizada</param>
        /// <param name="result">Parametro de retorno com o resultado da task</param>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // An empty result covers both an empty query and a failed write.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Checks that the file really exists on disk before handing its path to the viewer.
            if (!Ldx_File.Existe(result.ToString()))
            {
                Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // ACN_Html receives the title, the file path and the module id as an int.
            Intent intent = new Intent(this, typeof(ACN_Html));
            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Débito/Crédito");
            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            intent.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DEBITO_CREDITO);
            StartActivity(intent);
        }

        #endregion
    }

}
