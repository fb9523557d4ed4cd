/*
 * Reports campaign results for a team, using a two-page ViewFlipper: page 0 lists the campaigns of
 * the team chosen in a spinner, and page 1 shows one campaign's figures. Setup sets the layout,
 * finds the views, fills the spinner with the user's supervised teams and preselects the user's
 * own team. Each spinner selection reloads the list and returns to page 0 if needed. A row's
 * detail button carries its row position in Tag. Clicking it moves the adapter's data table to
 * that row, loads an MD_RelatorioResultadoCampanhas from the row's team and campaign codes, fills
 * the detail views and flips forward; the back button flips again.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using System;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Resultado da campanha", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_RelResultadoCampanhas : ACN_Base
    {
        /// <summary>
        /// Team picker; its value column is CDEQP, and its selected value drives the campaign
        /// query.
        /// </summary>
        private COB_Spinner _spnEquipes;

        /// <summary>
        /// Child 0 holds the campaign list and child 1 holds the detail figures;
        /// AlteraExibicaoFlipper toggles between them.
        /// </summary>
        private ViewFlipper _fliper;
        private ListView _ltvResultadoCampanha;
        /// <summary>
        /// Shown in place of the list when the selected team has no campaign rows.
        /// </summary>
        private TextView _txvListaVazia;

        private TextView _txvValorMeta;
        private TextView _txvObjetivoDiario;
        private TextView _txv_valorRealizado;
        private TextView _txv_tendenciaRealizacao;
        private TextView _txv_percentualAtingido;
        private TextView _txv_projecaoRealizacao;

        private TextView _txv_totalClientes;
        private TextView _txv_numClientesAtendidos;
        private TextView _txv_percentualClientesAtendidos;
        private TextView _txv_mediaDiaria;
        private TextView _txv_objetivoPositivacao;

        private ImageButton ibt_voltar;


        // ------------ Overrides ------------

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CAMPANHAS, null);
        }


        // ------------ Eventos ------------

        private void _spnEquipes_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Every team selection rebuilds the list adapter from a fresh query.
            PopulaListaResultadosCampanhas();
        }

        private void ibt_voltar_Click(object sender, EventArgs e)
        {
            AlteraExibicaoFlipper();
        }

        private void btn_Click(object sender, EventArgs e)
        {
            // Reads the data table behind the adapter that PopulaListaResultadosCampanhas
            // assigned.
            Ldx_DbDataTable dataTable = ((Ldx_ListAdapter)_ltvResultadoCampanha.Adapter).DataTable;
            // Tag holds the row position set in Customize; the table cursor must move there before
            // its fields are read.
            dataTable.Position = (int)((View)sender).Tag;
            // Builds the detail report from the row's team code and campaign code.
            ExibeDadosDetalhados(new MD_RelatorioResultadoCampanhas(dataTable.FieldByName("CDEQP").AsString, dataTable.FieldByName("CDCAMP").AsString));
            AlteraExibicaoFlipper();
        }


        private void IniciaActivity()
        {
            // The layout must be set before CarregaComponentesVisuais looks up views in it.
            SetContentView(Resource.Layout.CI_RelResultadoCampanhas);

            CarregaComponentesVisuais();

            GetTextView(Resource.Id.tvw_AR_Cabecalho).Text = "Resultado da Campanha";

            // Runs after all views are found, since the spinner's selection handler uses the
            // flipper, list and empty-list label.
            CarregaSpinnerEquipes();
        }


        private void CarregaComponentesVisuais()
        {
            GetFrameLayout(Resource.Id.frl_Global).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_AR_MensagensUsuario).Click += (b, c) => AbreModuloMensagens(EN_Modulos.REL_CAMPANHAS, null);

            _spnEquipes = GetCobSpinner(Resource.Id.cbspEquipes);
            _spnEquipes.ItemSelected += _spnEquipes_ItemSelected;
            _fliper = FindViewById<ViewFlipper>(Resource.Id.v_flp);
            _ltvResultadoCampanha = FindViewById<ListView>(Resource.Id.ltvResultadoCampanha);
            _txvListaVazia = FindViewById<TextView>(Resource.Id.txvListaVazia);

            _txvValorMeta = FindViewById<TextView>(Resource.Id.txv_valorMeta);
            _txvObjetivoDiario = FindViewById<TextView>(Resource.Id.txv_objetivoDiario);
            _txv_valorRealizado = FindViewById<TextView>(Resource.Id.txv_valorRealizado);
            _txv_tendenciaRealizacao = FindViewById<TextView>(Resource.Id.txv_tendenciaRealizacao);
            _txv_percentualAtingido = FindViewById<TextView>(Resource.Id.txv_percentualAtingido);
            _txv_projecaoRealizacao = FindViewById<TextView>(Resource.Id.txv_projecaoRealizacao);

            _txv_totalClientes = FindViewById<TextView>(Resource.Id.txv_totalClientes);
            _txv_numClientesAtendidos = FindViewById<TextView>(Resource.Id.txv_numClientesAtendidos);
            _txv_percentualClientesAtendidos = FindViewById<TextView>(Resource.Id.txv_percentualClientesAtendidos);
            _txv_mediaDiaria = FindViewById<TextView>(Resource.Id.txv_mediaDiaria);
            _txv_objetivoPositivacao = FindViewById<TextView>(Resource.Id.txv_objetivoPositivacao);

            ibt_voltar = FindViewById<ImageButton>(Resource.Id.ibt_voltar);
            ibt_voltar.Click += ibt_voltar_Click;
        }

        private void PopulaListaResultadosCampanhas()
        {
            // With no team selected, nothing changes and the list keeps its previous contents.
            if (_spnEquipes.IsSelected())
            {
                // If the detail page is showing, flips back to the list before reloading it.
                if (_fliper.DisplayedChild != 0)
                {
                    AlteraExibicaoFlipper();
                }
                Ldx_DbDataTable dataTable = MD_RelatorioResultadoCampanhas.BuscaResultadosCampanhas(_spnEquipes.GetSelectedValue());
                Ldx_ListAdapter listAdapter = new Ldx_ListAdapter(this, Resource.Layout.LI_RelatorioResultadoCampanha, dataTable);

                // Maps query columns to views in each row; the two date columns are formatted as
                // dates.
                listAdapter.AddCampoLista("DSCAMP", Resource.Id.tvw_LRRC_DSCAMP, false);
                listAdapter.AddCampoLista("DSTPMT", Resource.Id.tvw_LRRC_DSTPMT, false);
                listAdapter.AddCampoLista("DTINIC", Resource.Id.tvw_LRRC_DTINIC, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
                listAdapter.AddCampoLista("DTFIM", Resource.Id.tvw_LRRC_DTFIM, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
                listAdapter.AddCampoLista("IDCUMP", Resource.Id.tvw_LRRC_IDCUMP, false);
                // Called for each row view so its detail button can be wired to the right row.
                listAdapter.Customize = Customize;

                // Only visibility depends on the row count; the adapter is assigned whether the
                // table is empty or not.
                if (dataTable.RecordCount == 0)
                {
                    _txvListaVazia.Visibility = ViewStates.Visible;
                    _ltvResultadoCampanha.Visibility = ViewStates.Gone;
                }
                else
                {
                    _txvListaVazia.Visibility = ViewStates.Gone;
                    _ltvResultadoCampanha.Visibility = ViewStates.Visible;
                }
                _ltvResultadoCampanha.Adapter = listAdapter;
            }
        }

        /// <summary>
        /// Rows may be bound more than once, so the handler is removed before it is added. This
        /// keeps exactly one btn_Click per button, and the Tag is refreshed to the current position
        /// each time.
        /// </summary>
        private void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            Button btn_Detalhamento = view.FindViewById<Button>(Resource.Id.btn_LRRC_Detalhamento);
            btn_Detalhamento.Tag = position;
            btn_Detalhamento.Click -= new EventHandler(btn_Click);
            btn_Detalhamento.Click += new EventHandler(btn_Click);
        }

        private void CarregaSpinnerEquipes()
        {
            // Loads the supervised-team list, showing DSNOME and returning CDEQP as the value.
            _spnEquipes.ConfiguraSpinner(this, Resource.Layout.LDX_spinner, Resource.Layout.SI_SpinnerPlus2,
                                            MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(false));
            _spnEquipes.SetDisplayColumn("DSNOME");
            _spnEquipes.SetValueColumn("CDEQP");

            // Preselects the user's own team only when at least one team was loaded.
            if (_spnEquipes.DataTable.RecordCount > 0)
                _spnEquipes.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        /// <summary>
        /// Two-way toggle: from child 0 it shows the next page with one pair of animations; from
        /// any other child it shows the previous page with the other pair.
        /// </summary>
        private void AlteraExibicaoFlipper()
        {
            if (_fliper.DisplayedChild == 0)
            {
                _fliper.SetOutAnimation(this, Resource.Animation.anm_agoraesquerda);
                _fliper.SetInAnimation(this, Resource.Animation.anm_agoradireita);
                _fliper.ShowNext();
            }
            else
            {
                _fliper.SetOutAnimation(this, Resource.Animation.anm_iresquerda);
                _fliper.SetInAnimation(this, Resource.Animation.anm_irdireita);
                _fliper.ShowPrevious();
            }
        }

        /// <summary>
        /// Decimal figures use the global number of decimal places; the two client counts are plain
        /// integer text.
        /// </summary>
        private void ExibeDadosDetalhados(MD_RelatorioResultadoCampanhas relatorio)
        {
            _txvValorMeta.Text = new Ldx_Object(relatorio.ValorMeta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_valorRealizado.Text = new Ldx_Object(relatorio.ValorRealizado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txvObjetivoDiario.Text = new Ldx_Object(relatorio.ValorDiario).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_percentualAtingido.Text = new Ldx_Object(relatorio.PercentualAtingido).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_projecaoRealizacao.Text = new Ldx_Object(relatorio.ProjecaoMeta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_tendenciaRealizacao.Text = new Ldx_Object(relatorio.TendenciaRealizacaoMeta).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

            _txv_totalClientes.Text = relatorio.NumeroTotalClientes.ToString();
            _txv_numClientesAtendidos.Text = relatorio.NumeroClientesAtendidos.ToString();
            _txv_objetivoPositivacao.Text = new Ldx_Object(relatorio.ObjetivoPositivacao).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_percentualClientesAtendidos.Text = new Ldx_Object(relatorio.PercentualClientesAtendidos).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            _txv_mediaDiaria.Text = new Ldx_Object(relatorio.MediaDiaria).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

    }
}
