/*
 * Menu of the reports the user has rights to. MontaListaRelatoriosPermitidos checks one module
 * right after another with MDN_Direitos.PossuiDireitoModulo. For each granted right it adds an
 * ST_IdfRelatorio holding the text to show and a ready Intent, some with a TIPO_RELATORIO extra.
 * IniciaActivity binds that list to an ArrayAdapter, and a tap starts the stored Intent of the
 * tapped row. When no right is granted the user gets an alert and the list is never filled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Relatórios"
        , ScreenOrientation = ScreenOrientation.Portrait
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
        , WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize)]
    public class AC_Relatorios : ACN_Base
    {
        private ListView ltv_relatorios;
        /// <summary>
        /// Created only when at least one report is allowed; the click handler is attached in the
        /// same branch, so it is never null when an item is tapped.
        /// </summary>
        private ArrayAdapter<ST_IdfRelatorio> _adapterRelatorios;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// e.Position indexes the adapter's list, which keeps the order in which
        /// MontaListaRelatoriosPermitidos added the entries.
        /// </summary>
        void listaRelatorios_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            this.StartActivity(_adapterRelatorios.GetItem(e.Position).IntentRelatorio);
        }

        protected override void OnResume()
        {
            // Only the base call; unlike the report screens, nothing here updates the
            // unread-message status on return.
            base.OnResume();
        }

        private void IniciaActivity()
        {
            // Must come first: it sets the layout and assigns ltv_relatorios, which the adapter is
            // attached to below.
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.tvw_titulo_tela).Text = "Relatórios";
            List<ST_IdfRelatorio> relatoriosNovos = MontaListaRelatoriosPermitidos();
            // With no allowed report the user gets an alert and the list stays without adapter or
            // click handler.
            if (relatoriosNovos.Count <= 0)
            {
                Ldx_AlertDialog.Alerta("Não existe nenhum relatório disponível!", this);
                return;
            }

            // ArrayAdapter puts each item's ToString into the TextView txt_generica of
            // LayoutListItem1, which is why ST_IdfRelatorio overrides ToString.
            _adapterRelatorios = new ArrayAdapter<ST_IdfRelatorio>(this, Resource.Layout.LayoutListItem1, Resource.Id.txt_generica, relatoriosNovos);
            ltv_relatorios.Adapter = _adapterRelatorios;
            ltv_relatorios.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listaRelatorios_ItemClick);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.layout_lista_relatorios);
            ltv_relatorios = FindViewById<ListView>(Resource.Id.ltv_relatorios);
            GetFrameLayout(Resource.Id.flo_botoes_cabecalho).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.btn_mensagem).Click += (object sender, EventArgs e) =>
                                                               {
                                                                   // Passes NENHUM and null because this menu is not
                                                                   // tied to any one module.
                                                                   this.AbreModuloMensagens(EN_Modulos.NENHUM, null);
                                                               };
            AddDisposable(ltv_relatorios);
        }

        #region Monta lista dos relatórios que o usuario pode acessar.

        private List<ST_IdfRelatorio> MontaListaRelatoriosPermitidos()
        {
            List<ST_IdfRelatorio> relatoriosNovos = new List<ST_IdfRelatorio>();
            // One struct is reused for every entry: Add stores a copy, so overwriting the fields
            // for the next report leaves earlier entries intact. Each block must assign both
            // fields before Add, or the compiler rejects the use of a struct that is not fully
            // assigned.
            ST_IdfRelatorio idf;

            // The checks are independent of each other, so the list holds exactly the granted
            // reports, in the order these blocks appear.
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_ALTERACOES_PRODUTOS))
            {
                idf.DescricaoRelatorio = "Alterações nos Produtos";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelAlteracoesProdutos));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_CARTEIRA_TITULOS))
            {
                idf.DescricaoRelatorio = "Carteira de Títulos";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
                // Several entries open the same activity and differ only in this TIPO_RELATORIO
                // extra: AC_RelTitulosFaturarFaturados gets 3, 4 or 5, AC_RelatoriosHtmlSemFiltros
                // 0, 1, 2 or 8, and AC_RelPositivacao 6 or 7. Each number is used by one entry
                // only.
                intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 3);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_CARTEIRA_TITULOS_VEND))
            {
                idf.DescricaoRelatorio = "Carteira de Títulos do Vendedor";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelatoriosHtmlSemFiltros));
                // Shares AC_RelatoriosHtmlSemFiltros with the daily, weekly and hierarchy entries
                // below and is told apart from them by the value 8.
                intentRelatorio.PutExtra("com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO", 8);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_CAMPANHAS))
            {
                idf.DescricaoRelatorio = "Consulta de Campanhas";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelCampanhas));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DEVOLUCOES))
            {
                idf.DescricaoRelatorio = "Consulta de Devoluções";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelDevolucoes));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_COTA_PESO_FAM))
            {
                idf.DescricaoRelatorio = "Cota por Peso de Família";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelCotaPesoFamilia));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DEBITO_CREDITO))
            {
                idf.DescricaoRelatorio = "Débito/Crédito";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelDebitoCredito));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DEMONSTRATIVO_PAG))
            {
                idf.DescricaoRelatorio = "Demonstrativo de Pagamento";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelDemonstrativoPagamento));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DESEMPENHO_DIARIO))
            {
                idf.DescricaoRelatorio = "Desempenho de Visitas Diário";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelatoriosHtmlSemFiltros));
                // Told apart from the other AC_RelatoriosHtmlSemFiltros entries only by this
                // value.
                intentRelatorio.PutExtra("com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO", 0);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DESEMPENHO_SEMANAL))
            {
                idf.DescricaoRelatorio = "Desempenho de Visitas Semanal";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelatoriosHtmlSemFiltros));
                // Same activity as the daily entry above, distinguished by 1 instead of 0.
                intentRelatorio.PutExtra("com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO", 1);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_DESEMPENHO_HIERARQUIA))
            {
                idf.DescricaoRelatorio = "Desempenho Hierarquia";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelatoriosHtmlSemFiltros));
                // Same activity again, distinguished by 2.
                intentRelatorio.PutExtra("com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO", 2);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_METAS_FATURAMENTO))
            {
                idf.DescricaoRelatorio = "Metas de Faturamento";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelMetasFaturamento));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_METAS_GRUPO))
            {
                idf.DescricaoRelatorio = "Metas por Grupo";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelMetasGrupo));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_OBJETIVOS_VENDEDOR))
            {
                idf.DescricaoRelatorio = "Objetivos do Vendedor";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelObjetivosVendedor));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_PEDIDOS_A_FATURAR))
            {
                idf.DescricaoRelatorio = "Pedidos a Faturar";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
                // Shares AC_RelTitulosFaturarFaturados with Carteira de Títulos, which uses 3.
                intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 4);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_PEDIDOS_FATURADOS))
            {
                idf.DescricaoRelatorio = "Pedidos Faturados";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelTitulosFaturarFaturados));
                // Third entry on AC_RelTitulosFaturarFaturados, distinguished by 5.
                intentRelatorio.PutExtra("com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 5);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_POSITIVACAO_CLIENTES))
            {
                idf.DescricaoRelatorio = "Positivação de Clientes";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelPositivacao));
                // AC_RelPositivacao serves both positivação entries; this one passes 6.
                intentRelatorio.PutExtra("com.landix.AC_RelPositivacao.TIPO_RELATORIO", 6);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_POSITIVACAO_PRODUTOS))
            {
                idf.DescricaoRelatorio = "Positivação de Produtos";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelPositivacao));
                // The product variant passes 7 to the same activity.
                intentRelatorio.PutExtra("com.landix.AC_RelPositivacao.TIPO_RELATORIO", 7);
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_CORTES))
            {
                idf.DescricaoRelatorio = "Relatório de Cortes";
                // Like most entries, this Intent carries no extras.
                Intent intentRelatorio = new Intent(this, typeof(AC_RelCortesFiltro));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_RESULTADO_CAMPANHA))
            {
                idf.DescricaoRelatorio = "Resultado de Campanhas";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelResultadoCampanhas));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_SINTESE_VENDAS))
            {
                idf.DescricaoRelatorio = "Síntese de Vendas";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelSinteseVendas));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.RELATORIO_STATUS_PEDIDOS))
            {
                idf.DescricaoRelatorio = "Status de Pedidos";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelStatusPedidos));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_VEND_DEV_FAT))
            {
                idf.DescricaoRelatorio = "Vendas e Devoluções Faturadas";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelVendasDevolucoesFaturadas));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }
            // Added last, so it shows after Vendas e Devoluções Faturadas, even though the other
            // entries run in alphabetical order of description.
            if (Modelo.MDN_Direitos.PossuiDireitoModulo(EN_Modulos.REL_CAMPANHAS_MENSAIS))
            {
                idf.DescricaoRelatorio = "Campanhas Mensais";
                Intent intentRelatorio = new Intent(this, typeof(AC_RelCampanhasMensais));
                idf.IntentRelatorio = intentRelatorio;
                relatoriosNovos.Add(idf);
            }

            // May be empty; IniciaActivity checks the count before building the adapter.
            return relatoriosNovos;
        }

        /// <summary>
        /// Pairs the text shown in the list with the Intent started when that row is tapped.
        /// </summary>
        private struct ST_IdfRelatorio
        {
            public string DescricaoRelatorio;
            public Intent IntentRelatorio;
            //Para exibicis correta no arrayadapter.
            public override string ToString()
            {
                // The adapter shows this text; without the override each row would show the
                // struct's type name.
                return DescricaoRelatorio;
            }
        }

        #endregion
    }
}
