/*
 * Builds the filter for the "Cota por Peso de Família" report and shows the result as HTML. Four
 * spinners form a chain: the selected team sets the client list, the client sets the supplier list
 * and the supplier sets the family list, so each Popula method reads the spinner before it and
 * must run after it. Selection handlers refill every spinner below the changed one, guarded by
 * _lockChange. Confirming passes the four selected values to GeraConsultaCotaPesoFamilia through
 * AST_Generica and opens ACN_Html with the result text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using System.Landix;
using Android.Widget;
using Modelo;
using Android.Graphics;
using Java.Lang;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Cota por Peso de Família", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_RelCotaPesoFamilia : ACN_Base
    {
        #region Objetos Visuais
        private COB_Spinner spn_vendedores;
        private COB_Spinner spn_clientes;
        private COB_Spinner spn_fornecedores;
        private COB_Spinner spn_familias;
        #endregion

        #region Eventos de Components Visuais
        /// <summary>
        /// A team change refills clients, suppliers and families in that order, since each list is
        /// built from the selection just refreshed above it.
        /// </summary>
        private void spn_vendedores_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // While a refill is running _lockChange is true, so if the refill raises ItemSelected
            // on another spinner that handler returns at once instead of starting a nested refill.
            if (_lockChange)
                return;

            _lockChange = true;
            PopulaSpinnerCliente();
            PopulaSpinnerFornecedor();
            PopulaSpinnerFamilia();
            _lockChange = false;
        }

        /// <summary>
        /// A supplier change only affects the family list, which is built from the supplier
        /// selection.
        /// </summary>
        private void spn_fornecedores_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange)
                return;

            _lockChange = true;
            PopulaSpinnerFamilia();
            _lockChange = false;
        }
        #endregion
        #region Acesso a Banco de Dados

        #endregion

        #region Variáveis Auxiliares
        /// <summary>
        /// True while IniciaActivity or a selection handler is refilling spinners; all three
        /// ItemSelected handlers check it first.
        /// </summary>
        private bool _lockChange; 
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_COTA_PESO_FAM);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.tv_header).Text = "Cota por Peso de Família";

            // Writes an EXECUTAR log entry for this module each time the screen opens.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_COTA_PESO_FAM, ENN_AcaoDireito.EXECUTAR, "");

            // Set before the first fill so selection events raised during it are ignored, and
            // cleared only after the visibility change below.
            _lockChange = true;

            PopulaSpinnerEquipe();
            PopulaSpinnerCliente();
            PopulaSpinnerFornecedor();
            PopulaSpinnerFamilia();

            // For a user whose team is not a supervisor the team spinner and its label are hidden,
            // but the spinner stays filled with the user's own team selected, so clients still
            // come from that team.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                spn_vendedores.Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.tv_vendedor).Visibility = ViewStates.Gone;
            }

            _lockChange = false;

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_COTA_PESO_FAM, "", this);
        }

        #region Visão

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.REL_CotaPesoFamilia);

            GetFrameLayout(Resource.Id.frl_botoes_header).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_mensagens_header).Click +=
                (b, c) =>
                {
                    AbreModuloMensagens(EN_Modulos.REL_COTA_PESO_FAM);
                };

            /* Componentes Visuais */
            spn_vendedores = GetCobSpinner(Resource.Id.spn_vendedores);
            spn_clientes = GetCobSpinner(Resource.Id.spn_clientes);
            spn_fornecedores = GetCobSpinner(Resource.Id.spn_fornecedores);
            spn_familias = GetCobSpinner(Resource.Id.spn_familias);

            /* Eventos */
            spn_vendedores.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_vendedores_ItemSelected);
            spn_fornecedores.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_fornecedores_ItemSelected);
            // A client change refills suppliers and families but leaves the team and client lists
            // as they are.
            spn_clientes.ItemSelected +=
                (b, c) =>
                {
                    if (_lockChange)
                        return;

                    _lockChange = true;
                    PopulaSpinnerFornecedor();
                    PopulaSpinnerFamilia();
                    _lockChange = false;
                };
            GetButton(Resource.Id.btn_confirmar).Click +=
                (b, c) =>
                {
                    GeraConsulta();
                };

            AddDisposable(spn_vendedores);
            AddDisposable(spn_clientes);
            AddDisposable(spn_fornecedores);
            AddDisposable(spn_familias);
        }

        private void PopulaSpinnerEquipe()
        {
            // Selects the user's own team, whose value PopulaSpinnerCliente then passes to
            // SelecionaClientes.
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.CFG_Prioridade, Resource.Layout.CFG_Spinner, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(false));
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        private void PopulaSpinnerCliente()
        {
            spn_clientes.ConfiguraSpinner(this, Resource.Layout.CFG_Prioridade, Resource.Layout.CFG_Spinner, MD_Cliente.SelecionaClientes(false, false, spn_vendedores.GetSelectedValue()));
            spn_clientes.SetDisplayColumn("DSRAZ");
            spn_clientes.SetValueColumn("CDCL");
            spn_clientes.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        private void PopulaSpinnerFornecedor()
        {
            // Suppliers are listed for the currently selected client, so this must follow
            // PopulaSpinnerCliente.
            spn_fornecedores.ConfiguraSpinner(this, Resource.Layout.CFG_Prioridade, Resource.Layout.CFG_Spinner, MD_Fornecedor.SelecionaFornecedores(spn_clientes.GetSelectedValue(), true));
            spn_fornecedores.SetDisplayColumn("DSFORN");
            spn_fornecedores.SetValueColumn("CDFORN");
        }

        private void PopulaSpinnerFamilia()
        {
            spn_familias.ConfiguraSpinner(this, Resource.Layout.CFG_Prioridade, Resource.Layout.CFG_Spinner, MD_Familia.ListarFamilias(spn_fornecedores.GetSelectedValue()));
            spn_familias.SetDisplayColumn("DSFAM");
            spn_familias.SetValueColumn("CDFAM");
        }

        private void GeraConsulta()
        {
            // The four selected values go in spinner order and arrive in GeraResumo as param[0] to
            // param[3]; OnPosPostExecuteAsyncTask receives what GeraResumo returns.
            new AST_Generica()
            {
                Context = this, 
                MetodoExecucao = GeraResumo, 
                ExibeProgressDialog = true, 
                OnPosPostExecute = this.OnPosPostExecuteAsyncTask 
            }.Execute(spn_vendedores.GetSelectedValue(),
                      spn_clientes.GetSelectedValue(),
                      spn_fornecedores.GetSelectedValue(),
                      spn_familias.GetSelectedValue());
        }

        private object GeraResumo(object[] param)
        {
            // Each parameter is turned into a string and handed over as the team, client, supplier
            // and family value in that order.
            return 
                MDN_GlobalVars.Usuario.Equipe.GeraConsultaCotaPesoFamilia(
                                                                                param[0].ToString(),
                                                                                param[1].ToString(),
                                                                                param[2].ToString(),
                                                                                param[3].ToString());
                    
        }

        /// <summary>
        /// Opens ACN_Html with the report title, the result's text as data and the module as an
        /// int, so the HTML screen knows which module it belongs to.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            Intent html;

            html = new Intent(this, typeof(ACN_Html));
            html.PutExtra(ACN_Html.INTENT_E_TITULO, "Cota por Peso de Família");
            html.PutExtra(ACN_Html.INTENT_E_DATA, result.ToString());
            html.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_COTA_PESO_FAM);
            StartActivity(html);
        }
        #endregion
    }
}
