/*
 * Shows a read-only summary of the stock-count entries recorded for one client. The client code
 * comes from the launch intent, and setup stops with an alert if the client is not found. The
 * summary table is loaded through AST_Generica with a progress dialog. When it returns,
 * OnPosPostExecuteAsyncTask passes the table to MontaResumo, which builds a grouped report adapter
 * for the list. Rows are grouped by item and, when derivation is enabled, by derivation, each
 * ending in date and quantity lines.
 */
using Modelo;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Resumo do Levantamento", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_LevantamentoEstoqueResumo : ACN_Base
    {
        #region INTENTs

        /// <summary>
        /// Caller puts the client code under this key.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_LevantamentoEstoqueResumo.INTENT_E_COD_CLIENTE";

        #endregion

        #region VARIÁVEIS

        private ListView ltv_produtos;

        /// <summary>
        /// Client whose summary is shown. It is used for the subtitle, the log entry, the message
        /// module and the query.
        /// </summary>
        private MD_Cliente _clienteControle;

        #endregion

        #region ACTIVITY

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.LEVANTAR_ESTOQUE, _clienteControle.Codigo);
        }

        #endregion

        #region MÉTODOS

        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();

            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            // A missing client shows an alert whose close calls CancelaAbertura, and the return
            // skips the summary query.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            GetTextView(Resource.Id.txv_titulo).Text = "Resumo do Levantamento";
            GetTextView(Resource.Id.txv_subtitulo).Text = _clienteControle.RazaoSocial;

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LEVANTAR_ESTOQUE, ENN_AcaoDireito.VISUALIZAR, "RESUMO CLIENTE: " + _clienteControle.Codigo);

            GetImageButton(Resource.Id.btn_cabecalho).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.LEVANTAR_ESTOQUE, _clienteControle.Codigo);
            };

            // Starts loading the summary only after the client is confirmed.
            SelecionaResumo();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.visao_levantamento_resumo);
            GetFrameLayout(Resource.Id.cabecalho).Visibility = ViewStates.Visible;

            ltv_produtos = FindViewById<ListView>(Resource.Id.lsv_geral);
            ltv_produtos.Visibility = ViewStates.Visible;

            AddDisposable(ltv_produtos);
        }

        /// <summary>
        /// Hands the query to AST_Generica with a progress dialog. Its result comes back through
        /// OnPosPostExecuteAsyncTask.
        /// </summary>
        private void SelecionaResumo()
        {
            new AST_Generica()
            {
                ExibeProgressDialog = true,
                Context = this,
                MetodoExecucao = SelecionaResumo,
                OnPosPostExecute = OnPosPostExecuteAsyncTask
            }.Execute(null);
        }

        /// <summary>
        /// Query step called by AST_Generica. The parameters are ignored.
        /// </summary>
        private Ldx_DbDataTable SelecionaResumo(object[] param)
        {
            return _clienteControle.ResumoLevantamentoEstoque();
        }

        /// <summary>
        /// Builds the report as nested groups linked through GrupoFilho. With derivation, the
        /// nesting is item, then derivation, then detail lines. Without it, the nesting is item,
        /// then detail lines. The header layout also differs between the two modes.
        /// </summary>
        private void MontaResumo(Ldx_DbDataTable DTRESUMO)
        {
            Ldx_ReportAdapter reportAdapter = new Ldx_ReportAdapter(DTRESUMO, this);

            Ldx_ReportGrupo gpItem = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_item, "DSITEM");
            gpItem.AddCampo("DSITEM", Resource.Id.txv_item);

            Ldx_ReportGrupo gpLocal;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                reportAdapter.Cabecalho = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_cabecalho_derivacao);

                Ldx_ReportGrupo gpCodigo = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_derivacao, "DSDRV");
                gpCodigo.AddCampo("DSDRV", Resource.Id.txv_derivacao);

                gpLocal = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_local, "DSDRV");

                gpItem.GrupoFilho = gpCodigo;
                gpCodigo.GrupoFilho = gpLocal;
            }
            else
            {
                reportAdapter.Cabecalho = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_cabecalho);

                gpLocal = new Ldx_ReportGrupo(Resource.Layout.report_base_item, Resource.Id.lnl_local, "DSITEM");

                gpItem.GrupoFilho = gpLocal;
            }

            // Each detail line shows the count date formatted as date-time and the counted
            // quantity.
            gpLocal.AddCampo("DTLEV", Resource.Id.txv_data_levantamento, Ldx_ListAdapterField.ENB_Format.DATE_TIME, 0);
            gpLocal.AddCampo("QTDEST", Resource.Id.txv_quantidade);

            reportAdapter.Corpo = gpItem;

            // Called after the header and body groups are assigned, then the finished adapter is
            // attached to the list.
            reportAdapter.MontaReportAdapter();

            ltv_produtos.Adapter = reportAdapter;
        }

        #endregion

        #region ASYNC TASK

        /// <summary>
        /// The result is cast to the table returned by SelecionaResumo(object[]). idAsyncTask is
        /// not checked.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            MontaResumo((Ldx_DbDataTable)result);
        }

        #endregion
    }
}
