/*
 * Visit-performance screen: the user picks a date range on two buttons and a team in a spinner,
 * then asks for either an HTML report or a chart. Each button's text holds its date as dd/MM/yyyy
 * and is the only place the date is kept, so every parse relies on those fixed character
 * positions. Both action buttons call GeraConsulta with an EN_IdAsyncTask value. GeraConsulta
 * validates the input, turns the texts back into dates and builds a quoted team filter. It then
 * runs GeraResumo or GeraGrafico on AST_Generica under that ID. OnPosPostExecuteAsyncTask uses the
 * same ID to open ACN_Html with the written file or the chart activity with three totals.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Landix;
using Modelo;
using System.Data;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Desempenho de Visitas"
        , ScreenOrientation = ScreenOrientation.Portrait
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
        , WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize)]
    public class AC_RelDesempenhoVisitas : ACN_Base
    {
        private COB_Spinner spn_vendedores;
        Button btn_dataInicial, btn_dataFinal;
        /// <summary>
        /// Built once by PopulaSpinnerVendedores as a comma-separated list of quoted team codes
        /// from every spinner row, and sent as the team filter when the spinner value is "-1".
        /// </summary>
        private string _codEquipesSupervisor = "";
        /// <summary>
        /// Cast to int, RELATORIO (0) and GRAFICO (1) serve as the AST_Generica ID, choosing both
        /// the worker method and the branch taken in OnPosPostExecuteAsyncTask.
        /// </summary>
        private enum EN_IdAsyncTask { RELATORIO, GRAFICO };
        #region "Activity"

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #endregion

        #region "Eventos componentes"

        /// <summary>
        /// Characters 0-1 of the text are the day, 3-4 the month and 6-9 the year. One is taken
        /// from the month because DatePickerDialog counts months from zero, so a text month of 03
        /// opens the dialog on month 2.
        /// </summary>
        private void btn_dataInicial_Click(Object sender, EventArgs e)
        {
            new DatePickerDialog(this
                , dtp_dataInicial_TimePickerCallback
                , Convert.ToInt16(btn_dataInicial.Text.Substring(6, 4))
                , Convert.ToInt16(btn_dataInicial.Text.Substring(3, 2)) - 1
                , Convert.ToInt16(btn_dataInicial.Text.Substring(0, 2))
                ).Show();
        }

        private void btn_dataFinal_Click(Object sender, EventArgs e)
        {
            new DatePickerDialog(this
                , dtp_dataFinal_TimePickerCallback
                , Convert.ToInt16(btn_dataFinal.Text.Substring(6, 4))
                , Convert.ToInt16(btn_dataFinal.Text.Substring(3, 2)) - 1
                , Convert.ToInt16(btn_dataFinal.Text.Substring(0, 2))
                ).Show();
        }

        /// <summary>
        /// Writes back in dd/MM/yyyy so the fixed Substring positions used by every parse stay
        /// valid; e.Date already carries a one-based month.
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

        #region "Activity"

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS);
        }

        private void IniciaActivity()
        {
            Modelo.MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, Modelo.ENN_AcaoDireito.EXECUTAR);
            // Runs before PopulaSpinnerVendedores, which needs spn_vendedores assigned.
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.tvw_titulo_tela).Text = "Desempenho de Visitas";
            PopulaSpinnerVendedores();
           
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS, "", this);
        }

        #endregion

        #region "Carrega componentes visuais."

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.layout_rel_desempenhovisitas);
            GetFrameLayout(Resource.Id.flo_botoes_cabecalho).Visibility = ViewStates.Visible;
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);
            // Both dates start as today, so the first range is a single day and passes the order
            // check in ValidaCamposObrigatorios.
            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            
            btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);
            
            //Metodos usados para consulta.
            GetButton(Resource.Id.btn_consultar).Click += (object sender, EventArgs e) =>
                                                        GeraConsulta((int)EN_IdAsyncTask.RELATORIO);

            // Both buttons share GeraConsulta and differ only in the task ID they pass.
            GetButton(Resource.Id.btn_grafico).Click += (object sender, EventArgs e) =>
                                                       GeraConsulta((int)EN_IdAsyncTask.GRAFICO);


            GetImageButton(Resource.Id.btn_mensagem).Click += (object sender, EventArgs e) =>
                                                                    {
                                                                        AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_DESEMPENH_VIS);
                                                                    };

            AddDisposable(spn_vendedores);
            AddDisposable(btn_dataInicial);
            AddDisposable(btn_dataFinal);
        }

        #endregion

        #region "Carrega dataset."

        private void PopulaSpinnerVendedores()
        {
            // One table feeds both the spinner and the all-teams list built below.
            Ldx_DbDataTable dadosVendedores = Modelo.MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            spn_vendedores.ConfiguraSpinner(
                this
                , Resource.Layout.LayoutSpinnerItem
                , Resource.Layout.LayoutSpinnerItemDropDown
                , dadosVendedores
            );
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo);

            //Desabilita o spinner caso o usuario for vendedor.
            if (!Modelo.MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                spn_vendedores.Enabled = false;

            //Concatena os codigos do vendedores para relatório do supervisor que busca todos os vendedores dele.
            foreach (DataRow linha in dadosVendedores.DataSource.Rows)
                _codEquipesSupervisor += String.Concat(", '", linha["CDEQP"].ToString(), "'");

            // Drops the leading comma: with CDEQP values 10 and 20 the loop builds ", '10', '20'"
            // and this leaves " '10', '20'". The table needs at least one row, since on an empty
            // string Substring(1) throws ArgumentOutOfRangeException.
            _codEquipesSupervisor = _codEquipesSupervisor.Substring(1);
        }

        #endregion

        #region "Gera consulta."

        private bool ValidaCamposObrigatorios()
        {
            // Here the month is used as read, one-based, since DateTime takes months 1 to 12,
            // unlike the dialog. Equal dates pass; only a start strictly after the end is refused.
            DateTime dataInicial = new DateTime(Convert.ToInt16(btn_dataInicial.Text.Substring(6, 4)), Convert.ToInt16(btn_dataInicial.Text.Substring(3, 2)), Convert.ToInt16(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(Convert.ToInt16(btn_dataFinal.Text.Substring(6, 4)), Convert.ToInt16(btn_dataFinal.Text.Substring(3, 2)), Convert.ToInt16(btn_dataFinal.Text.Substring(0, 2)));
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this);
                return false;
            }

            //Valida se algum item foi selecionado
            if (!spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this);
                return false;
            }

            return true;
        }

        private void GeraConsulta(int asyncID)
        {
            // The dates are parsed again below, because the validation returns only a flag.
            if (!ValidaCamposObrigatorios()) return;

            DateTime dataInicial = new DateTime(Convert.ToInt16(btn_dataInicial.Text.Substring(6, 4)), Convert.ToInt16(btn_dataInicial.Text.Substring(3, 2)), Convert.ToInt16(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(Convert.ToInt16(btn_dataFinal.Text.Substring(6, 4)), Convert.ToInt16(btn_dataFinal.Text.Substring(3, 2)), Convert.ToInt16(btn_dataFinal.Text.Substring(0, 2)));
            // Default filter is the user's own code in quotes, which is what a non-supervisor gets
            // since the spinner is disabled for them.
            string codEquipe = "'" + Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo + "'";

            // The "-1" value wins over everything and sends every team; otherwise a supervisor's
            // pick is quoted alone, so 20 becomes "'20'"; otherwise the own code stays.
            if (spn_vendedores.GetSelectedValue() == "-1")
                codEquipe = _codEquipesSupervisor;
            else if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                codEquipe = "'" + spn_vendedores.GetSelectedValue() + "'";

            // Execute's three arguments arrive as param[0] to param[2] in GeraResumo or
            // GeraGrafico, and ID comes back to the callback as idAsyncTask.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = (asyncID == (int)EN_IdAsyncTask.RELATORIO) ? new AST_Generica.DEN_MetodoExecucao(GeraResumo) : new AST_Generica.DEN_MetodoExecucao(GeraGrafico),
                ID = asyncID,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(dataInicial, dataFinal, codEquipe);
        }

        /// <summary>
        /// Returns the path of relDesempenhoVisitas.html in the temp directory, or an empty string
        /// when there is no data or the write reports failure.
        /// </summary>
        private object GeraResumo(object[] param)
        {
            string linkHTML = Modelo.MDN_Diretorios.DirTemp + "/relDesempenhoVisitas.html";
            string dados = String.Empty;
            dados = Modelo.MDN_GlobalVars.Usuario.Equipe.GeraDesempenhoVisitaslHTML(
                  (DateTime)param[0],
                  (DateTime)param[1],
                  param[2].ToString());
            if (String.IsNullOrEmpty(dados))
                return string.Empty; //return "" apenas indica que nao retornou dados e nao dara excecao//

            // Prepends a meta tag declaring UTF-8 so the viewer decodes accented text with that
            // charset.
            dados = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + dados;
            // A failed write also yields an empty string, so the user sees the same no-data alert
            // as for an empty report.
            if (Ldx_File.Escreve(linkHTML, dados, false))
                return linkHTML;
            else
                return string.Empty;
        }

        /// <summary>
        /// Fills three totals through ref parameters and returns them in the order total, visited,
        /// not visited, which OnPosPostExecuteAsyncTask reads by index 0, 1 and 2.
        /// </summary>
        private object[] GeraGrafico(object[] param)
        {
            int totalClientes = 0;
            int totalClientesVisitados = 0;
            int totalClientesNaoVisitados = 0;

            Modelo.MDN_GlobalVars.Usuario.Equipe.CalculaEstatisticasVendedorDesempenhoVisitaGerarGrafico(ref totalClientes, ref totalClientesVisitados, ref totalClientesNaoVisitados,
              (DateTime)param[0], (DateTime)param[1], param[2].ToString());
           
            return new object[] { totalClientes, totalClientesVisitados, totalClientesNaoVisitados };
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // An empty string can only come from GeraResumo; an object array's ToString is its
            // type name, so chart results never match here and are filtered by the zero-total
            // check instead.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false);
                return;
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.RELATORIO)
            {
                Intent intentDesempenhoVisita = new Intent(this, typeof(ACN_Html));
                intentDesempenhoVisita.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Desempenho de Visitas");
                // Unlike the campaign report, this passes a file path under INTENT_E_ARQUIVO
                // rather than the HTML text.
                intentDesempenhoVisita.PutExtra("com.landix.flex.ACN_Html.INTENT_E_ARQUIVO", result.ToString());
                this.StartActivity(intentDesempenhoVisita);
            }
            else if ((Int32)(result as Object[])[0] == 0)
                Ldx_AlertDialog.Alerta("Não existe quantidade de clientes para gerar o gráfico!", this, null, false);
            else
                AbreActivityGrafico((Int32)(result as Object[])[0], (Int32)(result as Object[])[1], (Int32)(result as Object[])[2]);
        }

        /// <summary>
        /// Hands the three totals to the chart activity as int extras, one key per total.
        /// </summary>
        private void AbreActivityGrafico(Int32 totalClientes, Int32 totalClientesVisitados, Int32 totalClientesNaoVisitados)
        {
            Intent intentDesempenhoVisita = new Intent(this, typeof(AC_RelDesempenhoVisitasGrafico));
            intentDesempenhoVisita.PutExtra("com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES", totalClientes);
            intentDesempenhoVisita.PutExtra("com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_VISITADOS", totalClientesVisitados);
            intentDesempenhoVisita.PutExtra("com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_NAO_VISITADOS", totalClientesNaoVisitados);
            this.StartActivity(intentDesempenhoVisita);

        }
        #endregion
    }
}
