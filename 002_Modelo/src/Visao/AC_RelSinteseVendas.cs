/*
 * Lets the user choose a team in spn_vendedores and, when the profile enables it, a value in
 * spn_filiais, then runs a summary query on a background task. It opens ACN_Html with the returned
 * text, or shows an alert when that text is empty. The filial list is rebuilt from the selected
 * team, both at start-up and on each team selection. Both populate methods share _lockChange, so
 * whichever starts while the other is running returns without doing anything.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, Label="Síntese de Vendas", WindowSoftInputMode=SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AC_RelSinteseVendas : ACN_Base
    {
        /// <summary>
        /// Guards spinner setup: while one populate method runs, a nested call from ItemSelected
        /// returns without reconfiguring anything.
        /// </summary>
        private bool _lockChange = false;
        private COB_Spinner spn_vendedores;
        private COB_Spinner spn_filiais;

        #region Métodos da Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #endregion

        #region Métodos dos Controles

        private void spn_vendedores_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The filial choices depend on the selected team, so they are rebuilt on each
            // selection when filiais are in use.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                PopulaSpinnerFiliais();
        }

        #endregion

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_SINTESE_VENDAS);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_titulo).Text = "Síntese de Vendas";

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_SINTESE_VENDAS, ENN_AcaoDireito.EXECUTAR, "");
            // Teams must be filled first, because PopulaSpinnerFiliais reads the selected team
            // value.
            PopulaSpinnerVendedores();

            // Non-supervisors cannot change the team, so they stay on their own code, which
            // PopulaSpinnerVendedores selects.
            if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                spn_vendedores.Enabled = false;

            // Called explicitly because any ItemSelected raised during PopulaSpinnerVendedores may
            // have been skipped by the lock.
            PopulaSpinnerFiliais();

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_SINTESE_VENDAS, "", this);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_RelSinteseVendas);

            GetFrameLayout(Resource.Id.fly_alertaNaoLidos).Visibility= ViewStates.Visible;
            GetImageButton(Resource.Id.btn_alertaNaoLidos).Click +=
                delegate
                {
                    AbreModuloMensagens(EN_Modulos.REL_SINTESE_VENDAS);
                };
            spn_vendedores = GetCobSpinner(Resource.Id.spn_vendedoresSin);
            spn_filiais = GetCobSpinner(Resource.Id.spn_filiaisSin);

            spn_vendedores.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_vendedores_ItemSelected);

            GetButton(Resource.Id.btn_geraSinVen).Click +=
                delegate
                {
                    GeraConsulta();
                };

            AddDisposable(spn_vendedores);
            AddDisposable(spn_filiais);
        }

        private void PopulaSpinnerVendedores()
        {
            if (_lockChange)
                return;

            _lockChange = true;

            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.COM_SpinnerItemLeft, Resource.Layout.COM_SpinnerItemTopLeft,
                MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);

            _lockChange = false;
        }

        private void PopulaSpinnerFiliais()
        {
            if (_lockChange)
                return;

            _lockChange = true;

            // Every early return clears the lock first; otherwise all later populate calls would
            // return at once.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                spn_filiais.Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.txv_filialSinVen).Visibility = ViewStates.Gone;

                _lockChange = false;
                return;
            }

            // With IdfExibeFiliaisCliente equal to "0" and no team selected (position below 0),
            // the filial spinner is left unconfigured.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0" && spn_vendedores.SelectedItemPosition < 0)
            {
                _lockChange = false;
                return;
            }

            spn_filiais.ConfiguraSpinner(this, Resource.Layout.COM_SpinnerItemLeft, Resource.Layout.COM_SpinnerItemTopLeft,
                MD_CadFilial.SelecionaFiliais(spn_vendedores.GetSelectedValue()));
            spn_filiais.SetDisplayColumn("DSFILI");
            spn_filiais.SetValueColumn("CDFILI");
            // The default filial is the team's own, then the profile's; if both are empty, the
            // spinner keeps its initial selection.
            if (!MDN_GlobalVars.Usuario.Equipe.FilialPadrao.IsEmpty)
                spn_filiais.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.FilialPadrao.Codigo);
            else if (!MDN_GlobalVars.ParametrosPerfil.FilialPadrao.IsEmpty)
                spn_filiais.SetSelectedValue(MDN_GlobalVars.ParametrosPerfil.FilialPadrao.Codigo);

            _lockChange = false;
        }

        private bool ValidaCamposObrigatorios()
        {
            // Only supervisors must pick a team; for everyone else, validation always passes.
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            return true;
        }

        private void GeraConsulta()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // "-1" is sent as the filial code when filiais are not in use.
            string cdFil = "-1";

            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                cdFil = spn_filiais.GetSelectedValue();

            new AST_Generica
            {
                // No ID is set; the callback never reads it.
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(spn_vendedores.GetSelectedValue(), cdFil);
        }

        private object GeraResumo(object[] param)
        {
            return MDN_GlobalVars.Usuario.Equipe.GeraConsultaSinteseVendas(param[0].ToString(), param[1].ToString());
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // An empty string from GeraConsultaSinteseVendas means no data, so no report is
            // opened.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            Intent it_Html = new Intent(this, typeof(ACN_Html));
            it_Html.PutExtra(ACN_Html.INTENT_E_TITULO, "Síntese de Vendas");
            // The query's text result is handed to ACN_Html as its data extra.
            it_Html.PutExtra(ACN_Html.INTENT_E_DATA, result.ToString());
            it_Html.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_SINTESE_VENDAS);
            StartActivity(it_Html);
        }
    }
}
