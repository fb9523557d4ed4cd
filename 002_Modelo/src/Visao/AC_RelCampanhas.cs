/*
 * Builds the campaign report for one team and shows it in the ACN_Html activity. Supervisors get a
 * filter layout with a spinner of supervised teams and a consult button. Other users never get a
 * layout, because IniciaActivity calls GeraConsulta straight away. GeraConsulta works out the team
 * code and runs GeraResumo on an AST_Generica task behind a progress dialog, then
 * OnPosPostExecuteAsyncTask passes the result text to ACN_Html. For non-supervisors the activity
 * then closes itself through CancelaAbertura, since it has no screen of its own.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.Landix;
using Android.Views;
using Android.Content;
using System;
using Modelo;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Consulta de Campanhas"
        , ScreenOrientation = ScreenOrientation.Portrait
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
        , WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize)]
    public class AC_RelCampanhas : ACN_Base
    {
        /// <summary>
        /// Assigned only in CarregaComponentesVisuais, which runs only for supervisors, so for
        /// other users it stays null; GeraConsulta reads it only behind IdfSupervisor checks.
        /// </summary>
        private COB_Spinner spn_vendedores;
        #region "Activity"

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CAMPANHAS);
        }

        private void IniciaActivity()
        {
            Modelo.MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CAMPANHAS, Modelo.ENN_AcaoDireito.EXECUTAR);
            //Se não eh supervisor nao exibe a tela do filtro.
            if (!Modelo.MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                GeraConsulta();
            else
            {
                // Must run before PopulaSpinnerVendedores, because this is where spn_vendedores
                // gets assigned.
                CarregaComponentesVisuais();
                GetTextView(Resource.Id.tvw_titulo_tela).Text = "Consulta de Campanhas";
                PopulaSpinnerVendedores();
            }

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_CAMPANHAS, "", this);
        }

        #endregion

        #region "Carrega componentes visuais."

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.layout_rel_campanha);
            GetFrameLayout(Resource.Id.flo_botoes_cabecalho).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.btn_mensagem).Click += (object sender, EventArgs e) =>
                                                                    {
                                                                        AbreModuloMensagens(EN_Modulos.REL_CAMPANHAS);
                                                                    };
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            GetButton(Resource.Id.btn_consultar).Click += (object sender, EventArgs e) =>
                                                      {
                                                          GeraConsulta();
                                                      };
            AddDisposable(spn_vendedores);
        }

        #endregion

        private void PopulaSpinnerVendedores()
        {
            // Spinner rows come from SelecionaEquipesSupervisionadas(true); DSNOME is what the
            // user sees, while CDEQP is what GetSelectedValue returns, so GeraConsulta receives a
            // team code rather than a name.
            spn_vendedores.ConfiguraSpinner(
                this
                , Resource.Layout.LayoutSpinnerItem
                , Resource.Layout.LayoutSpinnerItemDropDown
                , Modelo.MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true)
            );
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            // Preselects the supervisor's own team code, so consulting without touching the
            // spinner reports on that team when it is among the rows.
            spn_vendedores.SetSelectedValue(Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        private void GeraConsulta()
        {
            string codEquipe = "";
            // Only supervisors need a selection; for others the spinner is null and the && stops
            // before touching it.
            if (Modelo.MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Modelo.Ldx_AlertDialog.Alerta("Selecione um vendedor!", this);
                return;
            }
            // A supervisor who picks the row whose CDEQP is 20 sends "20"; a non-supervisor always
            // sends the own Equipe.Codigo.
            codEquipe = Modelo.MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : Modelo.MDN_GlobalVars.Usuario.Equipe.Codigo;

            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(codEquipe);
        }

        private object GeraResumo(object[] param)
        {
            // param[0] is the codEquipe given to Execute; the returned object reaches
            // OnPosPostExecuteAsyncTask as result, where only its ToString is used.
            return Modelo.MDN_GlobalVars.Usuario.Equipe.GeraConsultaCampanhas(param[0].ToString());
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            Intent intentCampanhas = new Intent(this, typeof(ACN_Html));
            intentCampanhas.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Consulta de Campanhas");
            // The report travels as text under INTENT_E_DATA, not as a file path, together with
            // the module number of REL_CAMPANHAS.
            intentCampanhas.PutExtra("com.landix.flex.ACN_Html.INTENT_E_DATA", result.ToString());
            intentCampanhas.PutExtra("com.landix.flex.ACN_Html.INTENT_E_EN_MODULO", (int)EN_Modulos.REL_CAMPANHAS);
            this.StartActivity(intentCampanhas);
            //Se não eh supervisor nao exibe a tela do filtro e encerra a activity atual.
            if (!Modelo.MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                CancelaAbertura();
        }
    }
}
