/*
 * Lets the user pick a date range and, if they are a supervisor, a team from a spinner, then opens
 * AC_RelCortes with the chosen team code and both dates as intent extras. OnCreate calls
 * IniciaActivity, which must run CarregaComponentesVisuais first because that method assigns the
 * control fields the later steps use. The selected dates live only as dd/MM/yyyy text on the two
 * date buttons. The picker handlers, the validation and the intent extras all read that text by
 * fixed substring positions.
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
    /// Activity que concentra a geração de relatórios de cortes
    /// </summary>
    [Activity(Label = "Relatório de Cortes", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_RelCortesFiltro : ACN_Base
    {
        #region Controles 

        private TextView txv_vendedores;
        /// <summary>
        /// Hidden together with txv_vendedores by AjustaFiltros when the user is not a supervisor.
        /// </summary>
        private COB_Spinner spn_vendedores;
        /// <summary>
        /// The button text is the only place the chosen date is kept, always in dd/MM/yyyy so fixed
        /// substring offsets can parse it.
        /// </summary>
        private Button btn_dataInicial;
        private Button btn_dataFinal;

        #endregion

        #region Eventos

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity();
        }

        private void btn_dataInicial_Click(object sender, EventArgs e)
        {
            // Parses the button text to seed the picker; the month is reduced by one because
            // DatePickerDialog counts months from zero, e.g. "05/03/2024" gives year 2024, month
            // index 2, day 5.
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
            // Writing back in the same dd/MM/yyyy format keeps the substring offsets valid for the
            // next click and for validation.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-messages indicator each time the screen returns to the
            // foreground.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CORTES, null);
        }

        #endregion

        #region Métodos

        private void IniciaActivity()
        {
            // Grava Log de execução do módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CORTES, ENN_AcaoDireito.EXECUTAR, "");

            // Must come before the spinner and date steps, since it sets the content view and
            // assigns the fields they use.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_moduloPrincipal).Text = "Relatório de Cortes";
            PopulaSpinnerVendedores();
            AjustaFiltros();

            // Starting both dates at today gives the pickers and the validation parseable text
            // before any click.
            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Método responsável por carregar os componentes visuais
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // Instancia os componentes de tela
            SetContentView(Resource.Layout.AC_RelCortesFiltro);

            GetFrameLayout(Resource.Id.fyl_barraSuperior).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imv_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_CORTES, null); };

            // Instancia os componentes
            txv_vendedores = FindViewById<TextView>(Resource.Id.txv_vendedores);
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);

            btn_dataInicial.Click += btn_dataInicial_Click;
            btn_dataFinal.Click += btn_dataFinal_Click;

            GetButton(Resource.Id.btn_consulta).Click += delegate { GeraConsulta(); };

            // Adiciona componentes para liberar da memoria
            AddDisposable(txv_vendedores);
            AddDisposable(spn_vendedores);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
        }

        /// <summary>
        /// Popula spinner de vendedores.
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // The returned table feeds the spinner: DSNOME is shown and CDEQP is the value, and
            // the user's own team code is preselected.
            Ldx_DbDataTable dt = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(false);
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
            // Non-supervisors get no team filter; GeraConsulta then falls back to their own team
            // code.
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
            // Unlike the picker seed, the month is not reduced here because DateTime months start
            // at 1, e.g. "31/12/2024" as start and "01/01/2024" as end gives dki > dkf and the
            // alert below.
            DateTime dki = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dkf = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            if (dki > dkf)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            // The team choice is required only when the spinner is visible, i.e. for supervisors.
            if(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Método que pega os paramêtros da tela e gera a consulta
        /// </summary>
        private void GeraConsulta()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // Defaults to the user's own team; supervisors replace it with the spinner's selected
            // CDEQP value.
            string codigo = MDN_GlobalVars.Usuario.Equipe.Codigo;
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                codigo = spn_vendedores.GetSelectedValue();

            Intent intent = new Intent(this, typeof(AC_RelCortes));
            intent.PutExtra(AC_RelCortes.INTENT_E_COD_VENDEDOR, codigo);
            // Dates are sent as the dd/MM/yyyy text, not as DateTime values.
            intent.PutExtra(AC_RelCortes.INTENT_E_DATA_INICIAL, btn_dataInicial.Text);
            intent.PutExtra(AC_RelCortes.INTENT_E_DATA_FINAL, btn_dataFinal.Text);
            StartActivity(intent);
        }

        #endregion
    }
}
