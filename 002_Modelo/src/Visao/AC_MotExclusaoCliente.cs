/*
 * Shows the list of client-exclusion reasons and returns the code of the one the user picks.
 * OnCreate sets up the views, shows the client name from the INTENT_E_RAZ_CLIENTE extra, logs the
 * opening and loads the reasons sorted by description. Tapping a reason asks for confirmation, and
 * ConfirmaMotivo then finishes with Ok and the code in INTENT_S_COD_MOTIVO. Pressing back also
 * asks for confirmation before leaving without a result.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Motivo de Exclusão", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_MotExclusaoCliente : ACN_Base
    {
        #region Constantes

        /// <summary>
        /// Razão do cliente.
        /// </summary>
        public const string INTENT_E_RAZ_CLIENTE = "com.landix.flex.AC_MotExclusaoCliente.INTENT_E_RAZ_CLIENTE"; 
        
        /// <summary>
        /// Código do motivo selecionado.
        /// </summary>
        public const string INTENT_S_COD_MOTIVO = "com.landix.flex.AC_MotExclusaoCliente.INTENT_S_COD_MOTIVO"; 

        #endregion

        #region Variáveis

        /// <summary>
        /// Adapter rows carry CDMOT and DSMOT; only DSMOT is displayed.
        /// </summary>
        private ListView ltv_motivos;

        #endregion

        #region Inicialização da Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        
        public override void OnBackPressed()
        {
            // The default back behaviour runs only on confirmation, so the screen closes without
            // calling SetResult; declining keeps it open.
            Ldx_AlertDialog.Confirmar("Deseja realmente cancelar o motivo de exclusão do cliente?",
                                      this,
                                      new EventHandler(delegate(object b, EventArgs c) { base.OnBackPressed(); }),
                                      null,
                                      false);
        } 

        #endregion

        #region Métodos de eventos

        /// <summary>
        /// Método chamado quando um ítem da lista recebe o clique.
        /// </summary>
        private void ltv_motivos_ItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            // The row position is captured, so the confirmed code (CDMOT) is read from the same
            // row as the description in the question.
            Ldx_AlertDialog.Confirmar("Deseja realmente aplicar o motivo '" + ((Ldx_ListAdapter)ltv_motivos.Adapter).GetColumnValue(args.Position, "DSMOT") + "'?",
                                      this,
                                      new EventHandler(delegate(object b, EventArgs c) { ConfirmaMotivo(((Ldx_ListAdapter)ltv_motivos.Adapter).GetColumnValue(args.Position, "CDMOT")); }),
                                      null,
                                      false);
        } 

        #endregion

        protected override void OnResume()
        {
            base.OnResume();
            // No module or client is passed, so the unread-messages status is not tied to any
            // client.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        #region Métodos

        /// <summary>
        /// Método que inicializa todos os componentes do activity e os métodos iniciais.
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txvTitulo).Text = "Motivo de Exclusão";
            // The client name is only shown and logged; no client code reaches this screen.
            GetTextView(Resource.Id.txvDescricaoTitulo).Text = Intent.GetStringExtra(INTENT_E_RAZ_CLIENTE);

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, ENN_AcaoDireito.EXECUTAR, "MOTIVO EXCLUSÃO CLIENTE: " + Intent.GetStringExtra(INTENT_E_RAZ_CLIENTE));

            CarregaListaMotivos();
        }

        /// <summary>
        /// Método que carrega os objetos visuais da tela.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_MotivoExclusaoCliente);

            GetFrameLayout(Resource.Id.frlIndicadorEntregas).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imbMensagens).Click += delegate(object b, EventArgs c) { AbreModuloMensagens(EN_Modulos.NENHUM, null); };

            // instancia as variaveis necessárias
            ltv_motivos = (ListView)FindViewById(Resource.Id.ltv_Motivos);
            // Selection happens only through item clicks, and each click opens a confirmation.
            ltv_motivos.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(ltv_motivos_ItemClick);

            AddDisposable(ltv_motivos);
        }

        /// <summary>
        /// Método que carrega os motivos.
        /// </summary>
        private void CarregaListaMotivos()
        {
            // Sorting on UPPER(DSMOT) orders the reasons regardless of letter case; CDMOT is
            // loaded so it can be read back on click even though it is not displayed.
            ltv_motivos.Adapter = new Ldx_ListAdapter(this,
                                                    Resource.Layout.AC_MotivoExclusaoClienteDetalhes,
                                                    new MD_CadMotivoExclusaoCliente().RetrieveALL("CDMOT, DSMOT", "", "ORDER BY UPPER(DSMOT)"));
            ((Ldx_ListAdapter)ltv_motivos.Adapter).AddCampoLista("DSMOT", Resource.Id.txv_NomeMotivoExclusaoCliente, false);
        }

        /// <summary>
        /// Método que confirma o motivo e fecha o Activity.
        /// </summary>
        /// <param name="codMotivo">Código do motivo.</param>
        private void ConfirmaMotivo(string codMotivo)
        {
            Intent it = new Intent();
            // The caller reads the chosen reason from this extra, along with Result.Ok.
            it.PutExtra(AC_MotExclusaoCliente.INTENT_S_COD_MOTIVO, codMotivo);

            SetResult(Result.Ok, it);
            Finish();
        }

        #endregion
    }
}
