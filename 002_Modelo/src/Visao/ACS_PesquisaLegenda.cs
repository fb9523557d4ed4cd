/*
 * Shows a colour legend for either survey states or question states and sends the chosen state
 * back to the calling activity. IniciaActivity loads the layout, then reads the legend type from
 * the intent. If the type is NENHUM it shows an alert and cancels; otherwise CarregaLegendas loads
 * the matching state table into the list. The adapter calls Customize for each row, which paints
 * the colour swatch and stores the state code in the row's Tag. A tap returns that Tag as the
 * result, and the clear-filter button returns 0.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Landix;
using Modelo;
using Android.Graphics.Drawables;
using Java.Lang;
using Android.Util;
using Android.Database;
using Android.Provider;
using Java.IO;
using Android.Content.Res;
using Android.Content.PM;
using Java.Util.Zip;
using Color = Android.Graphics.Color;
using Java.Util;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Legenda de Cores", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    class ACS_PesquisaLegenda : ACN_Base
    {
        #region Constantes
        public const string INTENT_E_IDF_LEGENDA = "com.landix.flex.ACS_PesquisaLegenda.INTENT_S_IDF_ESTADO";
        public const string INTENT_S_IDF_OPCAO = "com.landix.flex.ACS_PesquisaLegenda.INTENT_S_IDF_OPCAO";
        #endregion
        #region Váriaveis de controle
        /// <summary>
        /// List of legend rows; its adapter is read back inside Customize to reach the shared data
        /// table.
        /// </summary>
        private ListView ltv_legenda;
        /// <summary>
        /// Legend type read from the intent; both CarregaLegendas and Customize branch on it, so it
        /// must be set before the list is bound.
        /// </summary>
        private EN_TipoLegendaPesquisa _tipoLegenda;
        #endregion
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }
        #region Eventos implementados
        private void ltv_legenda_Click(object sender, EventArgs e)
        {
            Intent ret = new Intent();
            // The Tag is the state code that Customize stored for this row, boxed as an int, so
            // the unboxing cast yields that code.
            ret.PutExtra(INTENT_S_IDF_OPCAO, (int)((View)sender).Tag);
            SetResult(Result.Ok, ret);
            Finish();
        }
        #endregion
        #region Métodos privados
        /// <summary>
        /// Inicia Activity e verifica o que foi passado por parâmetro
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.TxtSync).Text = "Legenda de Cores";
            // GetIntExtra returns 0 when the extra is absent, so a caller that sends no type gets
            // the alert branch when 0 casts to NENHUM.
            _tipoLegenda = (EN_TipoLegendaPesquisa)Intent.GetIntExtra(INTENT_E_IDF_LEGENDA, 0);
            if (_tipoLegenda == EN_TipoLegendaPesquisa.NENHUM)
            {
                Ldx_AlertDialog.Alerta("Falha ao carregar o tipo da Legenda", this, (s, e) =>
                {
                    SetResult(Result.Canceled);
                    Finish();
                }, false, ENN_TipoAlerta.NEGATIVO);
                // Returning here leaves the list without an adapter while the alert waits for the
                // user.
                return;
            }
            CarregaLegendas();
        }
        /// <summary>
        /// Limpa filtros aplicados aos dados
        /// </summary>
        private void LimpaFiltro()
        {
            Intent ret = new Intent();
            // 0 goes in the same extra as a chosen state code, so the caller gets 0 instead of a
            // state when the filter is cleared.
            ret.PutExtra(INTENT_S_IDF_OPCAO, 0);
            SetResult(Result.Ok, ret);
            Finish();
        }
        #region Componente Visual
        /// <summary>
        /// Carrega componentes visuais
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.VW_PesquisaLegenda);
            ltv_legenda = FindViewById<ListView>(Resource.Id.ltv_legenda);

            GetFrameLayout(Resource.Id.frmSync).Visibility = ViewStates.Visible;
            // The sync button opens the messages module with no module context, matching the
            // unread-message refresh in OnResume.
            GetImageButton(Resource.Id.btnSync).Click += (s, e) => AbreModuloMensagens(EN_Modulos.NENHUM, null);
            GetButton(Resource.Id.btn_limpar_filtro).Click += (s, e) => LimpaFiltro();

            AddDisposable(ltv_legenda);
        }
        #endregion
        #region Buscas
        private void CarregaLegendas()
        {
            Ldx_DbDataTable dataTable = new Ldx_DbDataTable();
            if (_tipoLegenda == EN_TipoLegendaPesquisa.LEGENDA_PESQUISA)
                dataTable = MDS_Pesquisa.SelecionaEstadosPesquisa();
            else if (_tipoLegenda == EN_TipoLegendaPesquisa.LEGENDA_PERGUNTA)
                dataTable = MDS_PesquisaAmostra.SelecionaEstadosListaPerguntas();

            // With no records, no adapter is attached, so the list stays empty and Customize never
            // runs.
            if (dataTable.RecordCount <= 0)
                return;

            // The adapter fills txt_nome from column DSEST and then hands each row view to
            // Customize for the colour and Tag.
            ltv_legenda.Adapter = new Ldx_ListAdapter(this, Resource.Layout.Li_ListaLegendaPesquisa, dataTable);
            ((Ldx_ListAdapter)ltv_legenda.Adapter).Customize = Customize;
            ((Ldx_ListAdapter)ltv_legenda.Adapter).AddCampoLista("DSEST", Resource.Id.txt_nome, false);
        }

        public new void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            ((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.Position = position;
            var img_cor = view.FindViewById<View>(Resource.Id.img_cor);
            int value = ((Ldx_ListAdapter)ltv_legenda.Adapter).DataTable.FieldByName("CDEST").AsInteger;
            Android.Graphics.Color color;
            ImageView img_mais = view.FindViewById<ImageView>(Resource.Id.img_mais);
            // Hidden by default; only the obligatory branches show the plus image instead of
            // setting a colour.
            img_mais.Visibility = ViewStates.Gone;
            if (_tipoLegenda == EN_TipoLegendaPesquisa.LEGENDA_PESQUISA)
            {
                if (value == (int)EN_EstadoPesquisas.PESQUISA_FINALIZADA)
                {
                    // For example, a row whose CDEST equals PESQUISA_FINALIZADA gets the green
                    // RGB(0,113,0) swatch and Tag PESQUISA_FINALIZADA, so tapping it returns that
                    // code.
                    color = Color.Rgb(0, 113, 0);
                    view.Tag = (int)EN_EstadoPesquisas.PESQUISA_FINALIZADA;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPesquisas.PESQUISA_INICIADA)
                {
                    color = Color.Rgb(223, 202, 27);
                    view.Tag = (int)EN_EstadoPesquisas.PESQUISA_INICIADA;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPesquisas.PESQUISA_MOTIVO_NAO_PESQUISA)
                {
                    color = Color.Rgb(0, 114, 168);
                    view.Tag = (int)EN_EstadoPesquisas.PESQUISA_MOTIVO_NAO_PESQUISA;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPesquisas.PESQUISA_PENDENTE)
                {
                    color = Color.Rgb(193, 0, 0);
                    view.Tag = (int)EN_EstadoPesquisas.PESQUISA_PENDENTE;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPesquisas.PESQUISA_OBRIGATORIA)
                {
                    view.Tag = (int)EN_EstadoPesquisas.PESQUISA_OBRIGATORIA;
                    img_mais.Visibility = ViewStates.Visible;
                }
            }
            if (_tipoLegenda == EN_TipoLegendaPesquisa.LEGENDA_PERGUNTA)
            {
                if (value == (int)EN_EstadoPerguntas.PERGUNTA_RESPONDIDA)
                {
                    color = Color.Rgb(0, 113, 0);
                    view.Tag = (int)EN_EstadoPerguntas.PERGUNTA_RESPONDIDA;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPerguntas.PERGUNTA_NAO_RESPONDIDA)
                {
                    color = Color.Rgb(193, 0, 0);
                    view.Tag = (int)EN_EstadoPerguntas.PERGUNTA_NAO_RESPONDIDA;
                    img_cor.SetBackgroundColor(color);
                }
                else if (value == (int)EN_EstadoPerguntas.PERGUNTA_OBRIGATORIA)
                {
                    view.Tag = (int)EN_EstadoPerguntas.PERGUNTA_NAO_RESPONDIDA;
                    img_mais.Visibility = ViewStates.Visible;
                }
            }
            // Each row handles its own click, which routes taps to ltv_legenda_Click rather than
            // to the list's item-click event.
            view.Clickable = true;
            view.Click += ltv_legenda_Click;
        }
        #endregion
        #endregion
    }
}
