/*
 * Android screen that gathers filters for a top-10 report and opens AC_RelTop10 with them as
 * intent extras. The filters are a topic, a seller team, a product/client flag and a date range.
 * OnCreate calls IniciaActivity, which builds the views, fills both spinners and seeds the two
 * dates. The dates exist only as "dd/MM/yyyy" text on two buttons: the date pickers rewrite that
 * text, and validation and the launch code parse it back by fixed character positions. Each topic
 * change reruns ControlaCompoentesTela, which switches the seller spinner and the checkbox on or
 * off.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Modelo;
using System.Landix;
using Android.Views;
using Android.Content.PM;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Because the activity declares that it handles orientation and keyboard-hidden changes
    /// itself, Android does not recreate it on rotation, so OnCreate runs once and field and button
    /// text values survive.
    /// </summary>
    [Activity(Label = "TOP 10", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.SensorPortrait, ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
    public class AC_RelTop10Filtro : ACN_Base
    {
        string _codEquipesSupervisor = "";
        private COB_Spinner spn_top10;
        private COB_Spinner spn_vendedores;

        /// <summary>
        /// Read only when launching the report, where Checked becomes the string "1" or "0" whether
        /// or not the box is enabled.
        /// </summary>
        private CheckBox ckb_top10ProdVendCliente;

        /// <summary>
        /// The button captions are the only storage for the chosen dates, so their text must always
        /// stay in exact dd/MM/yyyy form.
        /// </summary>
        private Button btn_dataInicial;
        private Button btn_dataFinal;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Eventos
        /// <summary>
        /// Reapplies the enable/disable rules every time the topic selection changes.
        /// </summary>
        private void spn_top10_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ControlaCompoentesTela();
        }


        private void btn_dataInicial_Click(object sender, System.EventArgs e)
        {
            // Reads the caption by position: characters 6–9 are the year, 3–4 the month and 0–1
            // the day. One is subtracted from the month because DatePickerDialog months are
            // zero-based, so a month field of 07 opens the picker on month 6.
            new  DatePickerDialog(this,dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2))).Show();
        }

        private void btn_dataFinal_Click(object sender, System.EventArgs e)
        {
            new DatePickerDialog(this,dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2))).Show();
        }


        void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Writes the picked date back in the same fixed format, which the positional parsing
            // elsewhere depends on.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }
        #endregion

        #region Eventos Acitvity
        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, including return from the report screen, so the unread-message
            // indicator is refreshed each time.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_TOP_10, null);
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Inicia a activity
        /// </summary>
        private void IniciaActivity()
        {
            // Must run first, because every later step uses view fields assigned there and would
            // hit null references otherwise.
            CarregaComponentesVisuais();

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_TOP_10, ENN_AcaoDireito.EXECUTAR, "TOP 10 Filtros");

            GetTextView(Resource.Id.txv_titModulo).Text = "TOP 10 - Filtros";

            // The message button opens the message module scoped to this top-10 module.
            GetImageButton(Resource.Id.imb_mensagens).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_TOP_10);
            };

            // The spinners are filled before AjustaFiltros, which leaves the checkbox disabled
            // until a topic with value "1" is selected.
            PopulaSpinnerTopicosTop10();
            PopulaSpinnerVendedores();
            AjustaFiltros();

            // The start date is the first of the current month ("01" + "/MM" + "/yyyy" gives
            // 01/MM/yyyy) and the end date is today, so the default range covers the month to
            // date.
            btn_dataInicial.Text = "01" + DateTime.Now.Date.ToString("/MM") + DateTime.Now.Date.ToString("/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_TOP_10, "", this);
        }


        /// <summary>
        /// Carrega os componentes visuais da tela.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // The layout must be set before any FindViewById call, because those lookups search
            // this content view.
            SetContentView(Resource.Layout.AC_RelTop10Filtro);
            
            GetFrameLayout(Resource.Id.fle_mensagens).Visibility = ViewStates.Visible;

            spn_top10 = FindViewById<COB_Spinner>(Resource.Id.spn_top10);
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);

            ckb_top10ProdVendCliente = FindViewById<CheckBox>(Resource.Id.ckb_top10ProdVendCliente);

            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);

            this.spn_top10.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_top10_ItemSelected);
            this.btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            this.btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);

            // The view button goes through AbreActivityGrafico, which validates before starting
            // the report activity.
            GetButton(Resource.Id.btn_top10Visualizar).Click += delegate
            {
                AbreActivityGrafico();
            };

            AddDisposable(spn_top10);
            AddDisposable(spn_vendedores);
            AddDisposable(ckb_top10ProdVendCliente);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
        }

        /// <summary>
        /// Popula o spinner de tipo de relatórios
        /// </summary>
        private void PopulaSpinnerTopicosTop10()
        {
            // Topic rows come from the user's team. TITULO is shown, CDTIPREL is the value that
            // ControlaCompoentesTela compares against "1" and "2", and "0" is preselected.
            Ldx_DbDataTable dtb_tit = MDN_GlobalVars.Usuario.Equipe.SelecionaTopicosRelatorios();

            spn_top10.ConfiguraSpinner(this, Resource.Layout.COB_SpinnerItemSelected, Resource.Layout.COB_SpinnerItem, dtb_tit);
            spn_top10.SetDisplayColumn("TITULO");
            spn_top10.SetValueColumn("CDTIPREL");
            spn_top10.SetSelectedValue("0");
        }
        /// <summary>
        /// Popula spinner de vendedores
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // The true argument is passed through to the supervised-teams query. The user's own
            // team code is preselected, so a selection usually exists when validation runs.
            Ldx_DbDataTable dtb_tit = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);

            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.COB_SpinnerItemSelected, Resource.Layout.COB_SpinnerItem, dtb_tit);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        /// <summary>
        /// Solicita administrador preencher o filtro Cliente/Produto
        /// </summary>
        private void AjustaFiltros()
        {
            // Only ControlaCompoentesTela re-enables this checkbox, and only for topic value "1".
            ckb_top10ProdVendCliente.Enabled = false;
        }

        /// <summary>
        /// Desabilita os componentes de tela caso tenha regra a ser seguida.
        /// </summary>
        private void ControlaCompoentesTela()
        {
            //spn_vendedores é desabilitado se o tipo do TOP 10 selecionado for de vendedores.
            if (spn_top10.GetSelectedValue() == "2")
            {
                // Topic "2" locks the seller spinner but keeps its current selection, which is
                // still validated and sent as the seller code.
                spn_vendedores.Enabled = false;
            }
            else
            {
                spn_vendedores.Enabled = true;
            }

            //ckb_top10ProdVendCliente é desabilitado se o tipo do TOP 10 selecionada não for de produtos.
            if (spn_top10.GetSelectedValue() != "1")
            {
                // Unchecking before disabling means a topic other than "1" always sends "0",
                // because the launch code reads Checked regardless of Enabled.
                ckb_top10ProdVendCliente.Checked = false;
                ckb_top10ProdVendCliente.Enabled = false;
            }
            else
            {
                ckb_top10ProdVendCliente.Enabled = true;
            }
        }

        /// <summary>
        /// Método que valida se os componentes obrigatórios foram preenchidos.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            // Uses the same positional parsing, but DateTime takes a 1-based month, so no
            // subtraction is needed here.
            DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            // Only a start date strictly after the end date is rejected; equal dates pass.
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this);
                return false;
            }

            // The seller check applies even when topic "2" has disabled the spinner.
            if (!spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Abre Activity gráfico.
        /// </summary>
        private void AbreActivityGrafico()
        {
            // Launches nothing and leaves the filters untouched when validation fails.
            if (!ValidaCamposObrigatorios())
                return;

            // Every extra is a string: codes come straight from the spinners, the flag is "1"/"0",
            // and the dates are re-formatted as dd/MM/yyyy after being parsed.
            string codTop10 = spn_top10.GetSelectedValue();
            string codVendedor = spn_vendedores.GetSelectedValue();
            string top10ProdCliente = (ckb_top10ProdVendCliente.Checked ? "1" : "0");
            DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            Intent intent = new Intent(this, typeof(AC_RelTop10));
            intent.PutExtra(AC_RelTop10.INTENT_E_TOP_10, codTop10);
            intent.PutExtra(AC_RelTop10.INTENT_E_COD_VENDEDOR, codVendedor);
            intent.PutExtra(AC_RelTop10.INTENT_E_TOP_10_PROD_CLIENTE, top10ProdCliente);
            intent.PutExtra(AC_RelTop10.INTENT_E_DATA_INICIAL, dataInicial.Date.ToString("dd/MM/yyyy"));
            intent.PutExtra(AC_RelTop10.INTENT_E_DATA_FINAL, dataFinal.Date.ToString("dd/MM/yyyy"));
            StartActivity(intent);
        }
        #endregion
    }
}
