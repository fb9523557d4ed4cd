/*
 * Builds a payment statement for a team over a date range and opens it as HTML. A global parameter
 * decides whether the range comes from two date buttons or from a month chosen in a spinner. The
 * button text doubles as the stored date, and both the picker and the query parse it back.
 * GeraConsulta validates the input, then runs GeraResumo off the UI thread with the team, start
 * and end dates. OnPosPostExecuteAsyncTask takes the returned file path and opens the viewer, or
 * shows a no-data alert when the path is empty.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Content.PM;
using System.Landix;
using Modelo;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Demonstrativo de pagamento do vendedor no período (MD_Equipe.GeraConsultaDemonstrativoPag),
    /// aberto em ACN_Html, como a consulta de devoluções. Com o parâmetro IdfFiltroDataDemonstrativoPgto
    /// diferente de "0" a consulta é pelo mês (só o mês da data inicial conta), e não pelo período.
    /// </summary>
    [Activity(Label = "Demonstrativo de Pagamento", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_RelDemonstrativoPagamento : ACN_Base
    {
        private COB_Spinner spn_vendedor;
        /// <summary>
        /// These buttons hold their date only as "dd/MM/yyyy" text, which EscolheData and
        /// GeraConsulta parse back.
        /// </summary>
        private Button btn_dataInicial;
        private Button btn_dataFinal;
        private Spinner spn_mes;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LA_AC_RelDemonstrativoPagamento);
            spn_vendedor = GetCobSpinner(Resource.Id.ac_relDemonstrativoPag_spn_vendedor);
            btn_dataInicial = GetButton(Resource.Id.ac_relDemonstrativoPag_btn_dataInicial);
            btn_dataFinal = GetButton(Resource.Id.ac_relDemonstrativoPag_btn_dataFinal);
            spn_mes = GetSpinner(Resource.Id.ac_relDemonstrativoPag_spn_mes);

            btn_dataInicial.Click += delegate { EscolheData(btn_dataInicial); };
            btn_dataFinal.Click += delegate { EscolheData(btn_dataFinal); };
            GetButton(Resource.Id.ac_relDemonstrativoPag_btn_gerar).Click += delegate { GeraConsulta(); };

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DEMONSTRATIVO_PAG, ENN_AcaoDireito.EXECUTAR, "");

            // Só o supervisor escolhe o vendedor; os demais consultam a própria equipe.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                spn_vendedor.Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.ac_relDemonstrativoPag_txv_vendedor).Visibility = ViewStates.Gone;
            }
            else
            {
                spn_vendedor.ConfiguraSpinner(this, Android.Resource.Layout.SimpleSpinnerItem, Android.Resource.Layout.SimpleSpinnerDropDownItem, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
                spn_vendedor.SetDisplayColumn("DSNOME");
                spn_vendedor.SetValueColumn("CDEQP");
                // Starts on the supervisor's own team.
                spn_vendedor.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
            }

            // Do primeiro dia do mês até hoje.
            btn_dataInicial.Text = DateTime.Now.Date.AddDays(1 - DateTime.Now.Date.Day).ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            // O filtro que a consulta usa: o período ou o mês (o atual de início), como em AC_RelCampanhasMensais.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroDataDemonstrativoPgto == "0")
            {
                GetTableLayout(Resource.Id.ac_relDemonstrativoPag_tbl_filtroMes).Visibility = ViewStates.Gone;
            }
            else
            {
                GetTableLayout(Resource.Id.ac_relDemonstrativoPag_tbl_filtroDatas).Visibility = ViewStates.Gone;
                // The spinner shows the Meses string array. Position 0 is taken as January, so the
                // current month sits at Month - 1.
                ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, Resources.GetStringArray(Resource.Array.Meses));
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spn_mes.Adapter = adapter;
                spn_mes.SetSelection(DateTime.Now.Month - 1);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_DEMONSTRATIVO_PAG, null);
        }

        private void EscolheData(Button botao)
        {
            DateTime data = DateTime.ParseExact(botao.Text, "dd/MM/yyyy", null);
            // DatePickerDialog takes a zero-based month, hence Month - 1. The picked date is
            // written back to the same button.
            new DatePickerDialog(this, delegate (object sender, DatePickerDialog.DateSetEventArgs e) { botao.Text = e.Date.ToString("dd/MM/yyyy"); }, data.Year, data.Month - 1, data.Day).Show();
        }

        private void GeraConsulta()
        {
            DateTime dataInicial = DateTime.ParseExact(btn_dataInicial.Text, "dd/MM/yyyy", null);
            DateTime dataFinal = DateTime.ParseExact(btn_dataFinal.Text, "dd/MM/yyyy", null);

            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroDataDemonstrativoPgto != "0")
            {
                // The year is always the current one. Example: position 1 gives February 1, and
                // AddMonths(1).AddDays(-1) gives the last day of February, 28 or 29.
                dataInicial = new DateTime(DateTime.Now.Year, spn_mes.SelectedItemPosition + 1, 1);
                dataFinal = dataInicial.AddMonths(1).AddDays(-1);
            }

            // In month mode the start never exceeds the end, so this check matters only for the
            // two date buttons.
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedor.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // GeraResumo receives these three values in order as param[0] to param[2]. Its return
            // value is handed to OnPosPostExecuteAsyncTask.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedor.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo, dataInicial, dataFinal);
        }

        /// <summary>
        /// Fora da thread de tela: devolve o caminho do arquivo gravado, ou vazio sem dados ou se a gravação falhar.
        /// </summary>
        private Object GeraResumo(object[] param)
        {
            // Every run writes to this same path in the temp directory.
            String arquivo = MDN_Diretorios.DirTemp + "/resumo_reldemonstrativopag.html";
            String resumo = MDN_GlobalVars.Usuario.Equipe.GeraConsultaDemonstrativoPag(param[0].ToString(), (DateTime)param[1], (DateTime)param[2]);

            if (String.IsNullOrEmpty(resumo))
            {
                return String.Empty;
            }

            // The meta tag declares UTF-8 so the viewer decodes accented text correctly.
            resumo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + resumo;

            return Ldx_File.Escreve(arquivo, resumo, false) ? arquivo : String.Empty;
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // An empty result comes from either no data or a failed write, and both show the same
            // no-data alert.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Opens the generated file in the HTML viewer, tagged with this report's module for
            // the viewer.
            Intent it = new Intent(this, typeof(ACN_Html));
            it.PutExtra(ACN_Html.INTENT_E_TITULO, "Demonstrativo de Pagamento");
            it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DEMONSTRATIVO_PAG);
            StartActivity(it);
        }
    }
}
