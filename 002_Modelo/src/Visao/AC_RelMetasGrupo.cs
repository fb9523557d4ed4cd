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
    /// Activity que concentra a geração do relatório de metas por grupo
    /// </summary>
    [Activity(Label = "Metas por Grupo", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_RelMetasGrupo : ACN_Base
    {
        #region Controles 

        private TextView txv_vendedores;
        private COB_Spinner spn_vendedores;
        private Spinner spn_mes;
        private Spinner spn_meta;

        #endregion

        #region Eventos

        /// <summary>
        /// Loading and setup run once per activity instance, so the module view is logged once per
        /// creation, not on every resume.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity(bundle);
        }

        /// <summary>
        /// Refreshes the unread-messages indicator on every return to the screen, since messages
        /// may arrive while another screen is in front.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_METAS_GRUPO, null);
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Método que carrega os componentes necessários para a tela
        /// </summary>
        /// <param name="bundle"></param>
        private void IniciaActivity(Bundle bundle)
        {
            // Must run first: SetContentView inside it creates the views that the later steps look
            // up and fill.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_moduloPrincipal).Text = "Metas por Grupo";

            // Grava Log de visualização do módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_METAS_GRUPO, ENN_AcaoDireito.VISUALIZAR, "");

            // The three spinners are filled before AjustaFiltros, so the seller spinner is
            // populated and preselected even when it is then hidden.
            PopulaSpinnerVendedores();

            PopulaSpinnerMeses();

            PopulaSpinnerMeta();

            AjustaFiltros();
        }

        /// <summary>
        /// Método responsável por carregar os componentes visuais
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // Instancia os componentes de tela
            SetContentView(Resource.Layout.AC_RelMetasGrupo);

            GetFrameLayout(Resource.Id.fyl_barraSuperior).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imv_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_METAS_GRUPO, null); };

            // Instancia os componentes
            txv_vendedores = FindViewById<TextView>(Resource.Id.txv_vendedores);
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            spn_mes = GetSpinner(Resource.Id.spn_mes);
            spn_meta = GetSpinner(Resource.Id.spn_meta);

            GetButton(Resource.Id.btn_consulta).Click += delegate { GeraConsultaMetasGrupo(); };

            // Adiciona componentes para liberar da memoria
            AddDisposable(txv_vendedores);
            AddDisposable(spn_vendedores);
            AddDisposable(spn_mes);
            AddDisposable(spn_meta);
        }

        /// <summary>
        /// Popula spinner de vendedores.
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // Lists the supervised teams, with DSNOME shown and CDEQP returned as the value. The
            // current user's own team code is preselected, so a supervisor starts on their own
            // team.
            Ldx_DbDataTable dt = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.support_simple_spinner_dropdown_item_adp_equipes, Resource.Layout.support_simple_spinner_dropdown_adp_equipes, dt);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        /// <summary>
        /// Fills the month list from the meses_do_ano array. Array position is month minus one, so
        /// the array must stay in calendar order.
        /// </summary>
        void PopulaSpinnerMeses()
        {
            var adapater = new ArrayAdapter<string>(this, Resource.Layout.support_simple_spinner_dropdown_item_adp_equipes, Resources.GetStringArray(Resource.Array.meses_do_ano));
            adapater.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_adp_equipes);
            adapater.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_adp_equipes);
            spn_mes.Adapter = adapater;

            // Month is 1..12 and the index is 0-based: in March, Month = 3 selects index 2.
            spn_mes.SetSelection(DateTime.Now.Month - 1);
        }

        /// <summary>
        /// Fills the target type from the tipos_acompanhamento_metas array. The selected index
        /// itself is sent as the type code, so reordering the array changes the codes sent.
        /// </summary>
        void PopulaSpinnerMeta()
        {
            var adapater = new ArrayAdapter<string>(this, Resource.Layout.support_simple_spinner_dropdown_item_adp_equipes, Resources.GetStringArray(Resource.Array.tipos_acompanhamento_metas));
            adapater.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_adp_equipes);
            adapater.SetDropDownViewResource(Resource.Layout.support_simple_spinner_dropdown_adp_equipes);
            spn_meta.Adapter = adapater;

            spn_meta.SetSelection(0);
        }


        /// <summary>
        /// Aplica ajustes do campo de vendedores
        /// </summary>
        private void AjustaFiltros()
        {
            // Non-supervisors never choose a seller; their own team code is used. The spinner is
            // hidden instead of removed, so its field stays valid.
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
            // The seller check applies only to supervisors, because for anyone else the spinner is
            // hidden and not read.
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
        private void GeraConsultaMetasGrupo()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // The argument order passed to Execute must match the param indices read in
            // GeraResumo: seller code, month as 1..12, target type index. The month index gets +1
            // here, and the type index is sent unchanged.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo, spn_mes.SelectedItemPosition + 1, spn_meta.SelectedItemPosition);
        }

        /// <summary>
        /// Método que gera o resumo
        /// </summary>
        /// <param name="param">Parametros passados como: param[0] -> vendedor, param[1] -> mes, param[2] -> tipo acompanhamento</param>
        /// <returns>Caminho do arquivo a ser aberto, em caso de erro, <see cref="string"/> vazio</returns>
        private object GeraResumo(object[] param)
        {
            // Uses a fixed file name in the temp folder, so each run replaces the previous report
            // file.
            string caminhoArquivo = MDN_Diretorios.DirTemp + "/metaGrupo.html";
            string conteudo = string.Empty;
            conteudo += MDN_GlobalVars.Usuario.Equipe.GeraConsultaMetasGrupo(param[0].ToString(), Convert.ToInt16(param[1].ToString()), Convert.ToInt16(param[2].ToString()));

            // An empty string is the "no data" signal that OnPosPostExecuteAsyncTask checks for. A
            // failed file write returns the same value.
            if (string.IsNullOrEmpty(conteudo))
                return string.Empty;

            // The charset declaration is prepended so the HTML viewer decodes the UTF-8 content,
            // including accented text.
            conteudo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + conteudo;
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
            // Runs after GeraResumo finishes. An empty result means either no data or a failed
            // write; both show the "no data" alert.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Checks the path on disk before opening the viewer, so ACN_Html is never started with
            // a file that is not there.
            if (!Ldx_File.Existe(result.ToString()))
            {
                Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            Intent intent = new Intent(this, typeof(ACN_Html));
            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Metas por Grupo");
            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            intent.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_METAS_GRUPO);
            StartActivity(intent);

            // Called only when the user is not a supervisor, after the report screen has been
            // started.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                CancelaAbertura();
        }

        #endregion
    }
}
