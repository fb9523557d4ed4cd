/*
 * Binds each product row of the order list to its view and handles the screens that branch off
 * that list. Customize moves the _DTITENS cursor to the row and reads per-product indicators from
 * a query. It combines them with global and profile parameters into flags, then colors the row by
 * calling AplicaVisual with the first matching state in _listaProdutos.Estados, or with a NONE
 * fallback. The details icon carries its target widgets and the product code in its Tag, so
 * ExibeOcultaInfosItens can build a throwaway order item and show its unit, derivation, table
 * price and tax-inclusive price. The remaining methods run the search filter behind the
 * _lockFiltro guard and open the search, product detail, color legend and header activities,
 * passing order context as intent extras.
 */
using System;
using System.Collections.Generic;
using System.Landix;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Modelo;
using DORTATIX;

namespace Visao
{
    public partial class AC_PedidoMD1 : ACN_Base
    {
        #region ListAdapter
        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // This must come first: every later FieldByName on _DTITENS reads the current record,
            // so without it the row would show whatever record the cursor last pointed at.
            _DTITENS.Position = position;
            ((LinearLayout)(view.FindViewById<LinearLayout>(Resource.Id.ldx_LinearLayoutdetalhes))).Visibility = ViewStates.Gone;
            // Each bind collapses the details panel and resets the icon to its "show" image, so a
            // view expanded earlier starts closed. The Tag array packs the panel, four TextViews
            // and the trimmed product code in a fixed order, and ExibeOcultaInfosItens reads them
            // back by index 0 to 5, so the two must stay in step. Removing the handler before
            // adding it leaves exactly one subscription however often the same view is bound.
            // Otherwise one tap would toggle the panel several times.
            view.FindViewById<ImageView>(Resource.Id.ldx_IdmImagemDetalheItem).SetImageResource(Resource.Drawable.ldx_res_jadetalhesmd1);
            ((ImageView)view.FindViewById<ImageView>(Resource.Id.ldx_IdmImagemDetalheItem)).Tag =
                new Java.Lang.Object[]{
                    view.FindViewById<LinearLayout>(Resource.Id.ldx_LinearLayoutdetalhes),
                    view.FindViewById<TextView>(Resource.Id.ldx_IdmFreDerivacaoItem),
                    view.FindViewById<TextView>(Resource.Id.ldx_IdmDesUnidadeItem),
                    view.FindViewById<TextView>(Resource.Id.ldx_IdmVlrTabelaItem),
                    view.FindViewById<TextView>(Resource.Id.ldx_IdmVlrTabelaPIItem),
                    _DTITENS.FieldByName("CDPROD").AsString.Trim()
                };

            ((ImageView)view.FindViewById<ImageView>(Resource.Id.ldx_IdmImagemDetalheItem)).Clickable = true;
            ((ImageView)view.FindViewById<ImageView>(Resource.Id.ldx_IdmImagemDetalheItem)).Click -= new EventHandler(btn_ClickExibeOcultaInfosItens);
            ((ImageView)view.FindViewById<ImageView>(Resource.Id.ldx_IdmImagemDetalheItem)).Click += new EventHandler(btn_ClickExibeOcultaInfosItens);

            // Per-product indicators come from this reader, which stays open until it is closed
            // and disposed at the end of the method.
            String pCDPROD = _DTITENS.FieldByName("CDPROD").AsString;
            Ldx_DbDataReader vrSelecionaProdutosAtualizarIdentificardores;
            _pedidoControle.SelecionaProdutosAtualizarIdentificardores(pCDPROD, out vrSelecionaProdutosAtualizarIdentificardores);

            // These defaults hold when the reader is empty: every indicator flag stays false and
            // the quantity is zero, so only flags read from _DTITENS or other queries can still
            // pick a color.
            Boolean promocao = false;
            Decimal vDECQTDVND = 0.0M;
            Boolean positivadoCliente = false;
            Boolean descQuant = false;
            Boolean cliPreco = false;
            Boolean grupoClientePreco = false;
            Boolean campanha = false;
            Boolean estoqueBaixo = false;
            Boolean pfix = false;
            if (!vrSelecionaProdutosAtualizarIdentificardores.IsEmpty)
            {
                // Each indicator counts as set only when its column is exactly "1". Client price
                // ("1") and group price ("2") both come from IDPRCLI and are suppressed when
                // IdfLocalSelCondPgto is "1". Campaign needs IDF_PRODCAMP other than "0" and
                // promotion rule "3". Low stock reads _DTITENS, not the reader, but is only
                // evaluated on this non-empty branch.
                promocao = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDFNEG").AsString == "1";
                vDECQTDVND = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("QTDVND").AsDecimal;
                positivadoCliente = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDPOSICL").AsString == "1";
                descQuant = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("DESCQUANT").AsString == "1";
                cliPreco = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDPRCLI").AsString == "1" && MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto != "1";
				grupoClientePreco = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDPRCLI").AsString == "2" && MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto != "1";
                campanha = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDF_PRODCAMP").AsString != "0" && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3";
                estoqueBaixo = _DTITENS.FieldByName("IDESTB").AsString == "1" && MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaEstoqueBaixo;
                pfix = vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDPFIX").AsString == "1" && MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaProdFix;
                // All three paths set the wanted-product icon's visibility explicitly, so a reused
                // view never keeps the icon from a previous row.
                if (vrSelecionaProdutosAtualizarIdentificardores.FieldByName("IDFDESEJADO").AsString == "1")
                {
                    view.FindViewById<ImageView>(Resource.Id.ldx_idmimvDesejado).Visibility = ViewStates.Visible;
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.ldx_idmimvDesejado).Visibility = ViewStates.Gone;
                }
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.ldx_idmimvDesejado).Visibility = ViewStates.Gone;
            }
            // adicionado records whether a matching state was applied. similar is declared here
            // because the fallback call after both branches passes it too.
            Boolean adicionado = false;
            Boolean similar = false;
            // Without derivation, the full set of list flags drives the color. With derivation, a
            // smaller set maps to the _MD1 and DERIVACAO states.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {

                // Working copies let the parameter rules below clear flags without touching the
                // values read from the reader. pQtd only gates the loop, while the loop itself
                // tests promocao, which holds the same value.
                Boolean descQ = descQuant;
                Boolean pQtd = promocao;
                // IDPOSI "2" means positivated in the current month and "1" means not. Any other
                // value leaves both false.
                Boolean positivadoMesCorrente = _DTITENS.FieldByName("IDPOSI").AsString == "2";
                Boolean naoPositivadoMesCorrente = _DTITENS.FieldByName("IDPOSI").AsString == "1";
                Boolean semEstoque = _DTITENS.FieldByName("SEMEST").AsString == "1";
                // When the profile does not show the no-stock color across all branches, the
                // SEMEST column is replaced by a separate query for this product.
                if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais)
                {
                    semEstoque = _pedidoControle.SelecionaProdutosAtualizarIdentificardoresSemEstoque(pCDPROD);
                }
                Boolean emOferta = _DTITENS.FieldByName("IDPROF").AsString == "1" && MDN_GlobalVars.ParametrosGlobais.IdfExibeBLProdEmOferta;
                Boolean positivadoCli = positivadoCliente;
                similar = _DTITENS.FieldByName("IDSIMI").AsString == "1" && MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoComSimilar;
                Boolean temPoliticaComercial;
                Boolean restritivoPoliticaComercial;

                // _idfNaoPintaPO forces both commercial policy flags off. Otherwise the
                // restrictive flag is only queried when the order has a commercial policy, using
                // that policy's code.
                if (_idfNaoPintaPO)
                {
                    temPoliticaComercial = false;
                    restritivoPoliticaComercial = false;
                }
                else
                {
                    temPoliticaComercial = _DTITENS.FieldByName("IDPOCO").AsString == "1";
                    if (_pedidoControle.IsPoliticaComercial)
                    {
                        restritivoPoliticaComercial = _pedidoControle.SelecionaProdutosAtualizarIdentificardorePoliticaComercial(_pedidoControle.PoliticaComercial.Codigo, pCDPROD);
                    }
                    else
                    {
                        restritivoPoliticaComercial = false;
                    }
                }
                Boolean geraBrinde;
                // Gift generation follows the same pattern: it is forced off by
                // _idfNaoPintaBrinde, and otherwise comes from IDF_GBRINDE.
                if (_idfNaoPintaBrinde)
                {
                    geraBrinde = false;
                }
                else
                {
                    geraBrinde = _DTITENS.FieldByName("IDF_GBRINDE").AsString == "1";
                }

                // The rules from here to the gate only ever clear flags and never set them, so
                // their order does not change the result. Promotion rule "2" clears client price,
                // group price, quantity discount and gift.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    cliPreco = false;
					grupoClientePreco = false;
                    descQ = false;
                    geraBrinde = false;
                }

                // The quantity discount color needs both the module right and a quantity discount
                // rule other than "0".
                if (_direitoDescontoPorQuantidade == false || MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "0")
                {
                    descQ = false;
                }

                // No-stock is cleared when its legend is off or IdfProdutosSemEstoque is "2".
                if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaCorProdutoSemEstoque || MDN_GlobalVars.ParametrosGlobais.IdfProdutosSemEstoque == "2")
                {
                    semEstoque = false;
                }

                // Both month-positivation flags are cleared together, so neither month state can
                // be picked while the parameter is off.
                if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoMesCorrente)
                {
                    positivadoMesCorrente = false;
                    naoPositivadoMesCorrente = false;
                }
                // With IdfAplicaPromocao "0", client and group price colors are cleared unless the
                // table type is "3" with per-item selection. For example, type "3" with ITEM keeps
                // them, while type "3" with any other selection clears them.
                if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0")
                {
                    if (!(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM))
                    {
                        cliPreco = false;
						grupoClientePreco = false;
                    }
                }

                // The state list is only walked when at least one flag survived. If none did,
                // adicionado stays false and the fallback below colors the row.
                if (cliPreco ||
					grupoClientePreco ||
                    (descQ) ||
                    (pQtd) ||
                    (geraBrinde) ||
                    (temPoliticaComercial) ||
                    (restritivoPoliticaComercial) ||
                    (positivadoMesCorrente) ||
                    (naoPositivadoMesCorrente) ||
                    (semEstoque) ||
                    (emOferta) ||
                    (positivadoCli) ||
                    (similar) ||
                    (campanha) ||
                    (estoqueBaixo) ||
                    (pfix)
                    )
                {
                    // Priority is the order of _listaProdutos.Estados: the first state whose enum
                    // matches a true flag wins, and break stops the search. For example, a product
                    // both out of stock and on offer takes whichever of PRODUTO_SEMESTOQUE or
                    // PRODUTO_EM_OFERTA comes first in that list.
                    foreach (MDN_AplicacaoEstado item in _listaProdutos.Estados)
                    {
                        if (item.Estado == EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1 && grupoClientePreco ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1 && cliPreco ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1 && descQ ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_VENDIDO_MD1 && promocao ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL && temPoliticaComercial ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_RESTRITIVO_DA_POLITICA_COMERCIAL && restritivoPoliticaComercial ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_GERA_BRINDE && geraBrinde ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO && positivadoMesCorrente ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO && naoPositivadoMesCorrente ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_SEMESTOQUE && semEstoque ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_EM_OFERTA && emOferta ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE && positivadoCli ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR && similar ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO && campanha ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO && estoqueBaixo ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_PRECO_FIXO && pfix 
                            )
                        {
                            // The fifth argument is true only when the sold quantity has a
                            // fractional part. For example, 2.5 > 2 gives true, while 3.0 > 3
                            // gives false.
                            AplicaVisual(view, item, _DTITENS.FieldByName("CDPROD").AsString, _DTITENS.FieldByName("DSITEM").AsString, (vDECQTDVND > Decimal.Truncate(vDECQTDVND)), _DTITENS.FieldByName("CDSKU").AsString, vDECQTDVND, similar, _DTITENS.FieldByName("CDSIMI").AsString);
                            adicionado = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                // On the derivation path, client positivation, campaign and low stock reuse the
                // reader flags. Month positivation is recomputed here.
                Boolean posivadoProdutoMesCorrenteGrade = false;
                Boolean naoPosivadoProdutoMesCorrenteGrade = false;
                Boolean posivadoClienteGrade = positivadoCliente;
                Boolean campanhaGrade = campanha;
                Boolean estoqueBaixoGrade = estoqueBaixo;
                similar = _DTITENS.FieldByName("IDSIMI").AsString == "1" && MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoComSimilar;
                // With branches enabled, month positivation comes from a dedicated query on
                // IDPOME, whose reader is closed and disposed straight away. Otherwise it uses
                // IDPOSI on the row, with the same "2" and "1" meanings.
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    Ldx_DbDataReader vrSelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque = _pedidoControle.SelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque(pCDPROD);
                    posivadoProdutoMesCorrenteGrade = vrSelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque.FieldByName("IDPOME").AsString == "2";
                    naoPosivadoProdutoMesCorrenteGrade = vrSelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque.FieldByName("IDPOME").AsString == "1";
                    vrSelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque.Close();
                    vrSelecionaProdutosAtualizarIdentificardoresProdutoPositivadoComEstoque.Dispose();
                }
                else
                {
                    posivadoProdutoMesCorrenteGrade = _DTITENS.FieldByName("IDPOSI").AsString == "2";
                    naoPosivadoProdutoMesCorrenteGrade = _DTITENS.FieldByName("IDPOSI").AsString == "1";
                }

                // The month-positivation parameter applies on this path as well, clearing both
                // flags before the gate.
                if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoMesCorrente)
                {
                    posivadoProdutoMesCorrenteGrade = false;
                    naoPosivadoProdutoMesCorrenteGrade = false;
                }

                if ((posivadoProdutoMesCorrenteGrade) ||
                    (naoPosivadoProdutoMesCorrenteGrade) ||
                    (posivadoClienteGrade) ||
                    (campanhaGrade) ||
                    (estoqueBaixoGrade) ||
                    (similar)
                    )
                {
                    // This is the same first-match rule as above, but only these six states can
                    // match. They are the derivation-specific ones plus client positivation.
                    foreach (MDN_AplicacaoEstado item in _listaProdutos.Estados)
                    {
                        if (item.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO_MD1 && posivadoProdutoMesCorrenteGrade ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO_MD1 && naoPosivadoProdutoMesCorrenteGrade ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE && posivadoClienteGrade ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_DERIVACAO_CAMPANHA_DESCONTO && campanhaGrade ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_DERIVACAO_ESTOQUE_BAIXO && estoqueBaixoGrade ||
                            item.Estado == EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1 && similar)
                        {
                            AplicaVisual(view, item, _DTITENS.FieldByName("CDPROD").AsString, _DTITENS.FieldByName("DSITEM").AsString, (vDECQTDVND > Decimal.Truncate(vDECQTDVND)), _DTITENS.FieldByName("CDSKU").AsString, vDECQTDVND, similar, _DTITENS.FieldByName("CDSIMI").AsString);
                            adicionado = true;
                            break;
                        }
                    }
                }
            }

            // Every call ends with exactly one AplicaVisual: either the single matched state or
            // this NONE state built from the suspended-product colors, so a row with no indicator
            // still has its look reset.
            if (!adicionado)
            {
                AplicaVisual(view, new MDN_AplicacaoEstado(_listaProdutos, EN_EstadoAplicacao.NONE, this.Resources.GetColor(Resource.Color.ldx_ResItemProdutoSuspenso), this.Resources.GetColor(Resource.Color.ldx_ResItemProdutoSuspensoSimilar)), _DTITENS.FieldByName("CDPROD").AsString, _DTITENS.FieldByName("DSITEM").AsString, (vDECQTDVND > Decimal.Truncate(vDECQTDVND)), _DTITENS.FieldByName("CDSKU").AsString, vDECQTDVND, similar, _DTITENS.FieldByName("CDSIMI").AsString);
            }
            // The indicator reader is released only here, after every branch has finished reading
            // from it.
            vrSelecionaProdutosAtualizarIdentificardores.Close();
            vrSelecionaProdutosAtualizarIdentificardores.Dispose();
        }

        /// <summary>
        /// This is subscribed only on the details icon in Customize, so the sender is always that
        /// ImageView.
        /// </summary>
        void btn_ClickExibeOcultaInfosItens(object sender, EventArgs e)
        {
            this.ExibeOcultaInfosItens((ImageView)sender);
        }

        /// <summary>
        /// Clicking an open panel hides it, restores the "show" icon and returns early. Opening it
        /// recomputes every value, so the texts reflect the current order state each time.
        /// </summary>
        private void ExibeOcultaInfosItens(ImageView imvSender)
        {
            Java.Lang.Object[] vObj = (Java.Lang.Object[])imvSender.Tag;
            // Index 0 of the Tag array is the details panel stored by Customize.
            using (LinearLayout llDetalhes = (LinearLayout)vObj[0])
            {
                if (llDetalhes.Visibility == ViewStates.Visible)
                {
                    llDetalhes.Visibility = ViewStates.Gone;
                    imvSender.SetImageResource(Resource.Drawable.ldx_res_jadetalhesmd1);
                    return;
                }

                TextView vfreDerivacao = (TextView)vObj[1];
                TextView vdesUnidade = (TextView)vObj[2];
                TextView vvlrTabela = (TextView)vObj[3];
                TextView vvlrTabelaPIItem = (TextView)vObj[4];
                // Indexes 1 to 4 hold the four text fields. Index 5 is the product code, and the
                // temporary item uses the first returned derivation together with the order's
                // payment condition code.
                Ldx_DbDataTable dtDerivacoes = MD_Produto.SelecionaDerivacoes(vObj[5].ToString(), _pedidoControle);
                MD_PedidoItemMD1 itemNovoProduto = new MD_PedidoItemMD1(_pedidoControle, vObj[5].ToString(), dtDerivacoes.FieldByName("CDDRV").AsString.Trim(), false, _pedidoControle.CondicaoPagamento.Codigo);
                // For table type "3" with per-item selection, the order's price table is
                // temporarily set to the first table listed for the order's team and client. If
                // that list is empty, the current table is kept. This happens before
                // AtualizaTabelaPrecos, which reads it.
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    Ldx_DbDataTable tabelaLote = MD_CadTabelaPrecos.SelecionaTabelas(_pedidoControle.Equipe.Codigo, _pedidoControle.Cliente.Codigo, null);
                    if (tabelaLote.RecordCount > 0)
                        _pedidoControle.CodTabelaPreco = tabelaLote.FieldByName("CDTAB").AsString;
                }
                itemNovoProduto.AtualizaTabelaPrecos(_pedidoControle.CodTabelaPreco);
                vdesUnidade.SetText("Unidade Padrão: " + itemNovoProduto.Produto.DesUnidade, TextView.BufferType.Spannable);
                // The "[  ]" and "[X]" markers are stripped from the derivation description before
                // display.
                vfreDerivacao.SetText("Derivacao: " + dtDerivacoes.FieldByName("DSDRV").AsString.Trim().Replace("[  ]", "").Replace("[X]", ""), TextView.BufferType.Spannable);
                vvlrTabela.SetText("Vlr Tabela: " + new Ldx_Object(itemNovoProduto.VlrTabela).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, TextView.BufferType.Spannable);
                // Here the table code is set to "0" once the table price text has been filled. The
                // tax figures computed below therefore run after the change.
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                {
                    _pedidoControle.CodTabelaPreco = "0";
                }
                // The derivation line is hidden when the product derivation feature is off.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false)
                {
                    llDetalhes.FindViewById(Resource.Id.ldx_IdmFreDerivacaoItem).Visibility = ViewStates.Gone;
                }

                // The tax-inclusive price is computed for one unit: the quantity is set to 1
                // before the IPI and ST values are refreshed. For example, a table price of 10.00
                // with IPI 1.00 and ST 0.50 shows 11.50.
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI || MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
                {
                    itemNovoProduto.QtdVenda = 1;
                    itemNovoProduto.AtualizaValorIPI();
                    itemNovoProduto.AtualizaValorST();
                    decimal vlrVenda = itemNovoProduto.VlrTabela + itemNovoProduto.VlrIPI + itemNovoProduto.VlrST;
                    vvlrTabelaPIItem.SetText("Vlr Tabela Imposto: " + new Ldx_Object(vlrVenda).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, TextView.BufferType.Spannable);
                }
                // This condition is the exact negation of the one above, so the tax line is either
                // filled or hidden, never left stale.
                if (!MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI && MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.NAO)
                {
                    llDetalhes.FindViewById(Resource.Id.ldx_IdmVlrTabelaPIItem).Visibility = ViewStates.Gone;
                }

                llDetalhes.Visibility = ViewStates.Visible;
                imvSender.SetImageResource(Resource.Drawable.ldx_res_jaocultadetalhesmd1);
            }
        }

        /// <summary>
        /// _lockFiltro stops a second filter from starting while one runs. It is set before the
        /// AST_FiltraProdutos task starts, and the task's result arrives through
        /// OnPosPostExecuteAsyncTask.
        /// </summary>
        private void FiltraProdutos()
        {
            if (_lockFiltro)
                return;

            if (_DTITENS != null)
            {
                _lockFiltro = true;
                // Backslashes are removed from the typed text before it becomes the stored filter
                // and the task argument.
                _buscaProdutos.Filtro = edt_busca.Text.Replace(@"\", "");
                AST_FiltraProdutos astFiltraProd = new AST_FiltraProdutos();
                astFiltraProd.OnPosPostExecute += OnPosPostExecuteAsyncTask;
                astFiltraProd.ID = 1;
                astFiltraProd.Execute(_buscaProdutos.Filtro, _DTITENS);
            }
            else
            {
                // With no product table there is nothing to filter, so only the progress dialog is
                // hidden.
                this.ProgressDialogHide();
            }
        }

        /// <summary>
        /// Each optional filter is sent only when its parameter is enabled, otherwise as an empty
        /// string, so the search screen always receives every key. The result comes back under the
        /// BUSCA_PRODUTOS request code.
        /// </summary>
        private void AbreBuscaProdutos()
        {
            _idfListaOnCreate = false;
            Intent vIntent = new Intent(this, typeof(AC_BuscaProdutos));
            vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_GRUPO, _buscaProdutos.CodGrupo);
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FORNECEDOR, _buscaProdutos.Fornecedor);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FORNECEDOR, "");
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FAMILIA, _buscaProdutos.Familia);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FAMILIA, "");
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeFiltroPorEmbalagem)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_EMBALAGEM, _buscaProdutos.Embalagem);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_EMBALAGEM, "");
            }
            // The price table is passed only when the table type is "3" and the team price table
            // flag is on.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_TABPRECO, _pedidoControle.CodTabelaPreco);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_TABPRECO, "");
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoFabricante)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FABRICANTE, _buscaProdutos.CodFabricante);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_FABRICANTE, "");
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaAplicacao)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_APLICACAO, _buscaProdutos.CodAplicacao);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_APLICACAO, "");
            }
            vIntent.PutExtra(AC_BuscaProdutos.INTENT_ES_EMPRESA, _buscaProdutos.Empresa);
            vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_EQUIPE, _pedidoControle.Equipe.Codigo);
            vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_CLIENTE, _pedidoControle.Cliente.Codigo);
            // A missing commercial policy is sent as "0" and a missing discount campaign as an
            // empty string.
            if (_pedidoControle.IsPoliticaComercial)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_POCO, _pedidoControle.PoliticaComercial.Codigo);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_POCO, "0");
            }
            if (_pedidoControle.IsCampanhaDesconto)
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_CAMP, _pedidoControle.CampanhaDesconto.Codigo);
            }
            else
            {
                vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_CAMP, "");
            }
            vIntent.PutExtra(AC_BuscaProdutos.INTENT_E_COD_PEDIDO, _pedidoControle.Codigo);
            
            StartActivityForResult(vIntent, (int)EN_RequestCode.BUSCA_PRODUTOS);
        }

        /// <summary>
        /// A long press opens product detail for the pressed row. The temporary item is built from
        /// that row's CDPROD with derivation "0" and payment condition "0".
        /// </summary>
        void ltv_itens_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            MD_PedidoItemMD1 itemNovoProduto = new MD_PedidoItemMD1(_pedidoControle, ((Ldx_ListAdapter)ltv_itens.Adapter).GetColumnValue(args.Position, "CDPROD"), "0", false, "0");
            Intent vDetalhesProdutoView = new Intent(this, typeof(AC_DetalhesProdutoMD1));
            vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_PRODUTO, itemNovoProduto.Produto.Codigo);
            vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_DERIVACAO, itemNovoProduto.Produto.CodDerivacao);
            vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_PEDIDO, itemNovoProduto.Pedido.Codigo);
            // The decimal sale value is narrowed to float for the extra, so it may lose precision.
            vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_VLR_VENDA, (float)itemNovoProduto.VlrVenda);
            // This is true only when the list was loaded by previous sales to the client.
            vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_ULT_VEND_CLIENTE, _buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.VENDAS_ANTERIORES);
            if (itemNovoProduto.Pedido.IsPoliticaComercial)
            {
                vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_POCO, itemNovoProduto.PoliticaComercial.Codigo);
            }
            else
            {
                vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_POCO, "0");
            }
            if (itemNovoProduto.Pedido.IsCampanhaDesconto)
            {
                vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP, itemNovoProduto.Pedido.CampanhaDesconto.Codigo);
            }
            else
            {
                vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP, "");
            }
            // The payment condition is sent only when it is chosen per item ("1"). This is the
            // same case in which Customize suppresses the client and group price colors.
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                vDetalhesProdutoView.PutExtra(AC_DetalhesProdutoMD1.INTENT_E_COD_COND_PGTO, itemNovoProduto.CondicaoPagamento.Codigo);
            }
            
            StartActivity(vDetalhesProdutoView);
        }

        /// <summary>
        /// Builds the list of color states the legend should hide, following the same parameters
        /// Customize uses to clear flags. It then opens the legend for either the plain or the
        /// derivation list.
        /// </summary>
        private void AbreLegendaCores()
        {
            List<int> idfNaoExibir = new List<int>();
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // The commercial policy entry is shown only when promotion rule is "2", payment
                // type is "N", the order is not a quote, and the order has a commercial policy.
                // Any other combination hides it.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2" ||
                    (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" &&
                      ((_pedidoControle.CondicaoPagamento.IdfTipo != "N" ||
                      (_pedidoControle.CondicaoPagamento.IdfTipo == "N" && _pedidoControle.IdfOrcamento)
                      )))
                   )
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL);
                }
                else if (!_pedidoControle.IsPoliticaComercial)
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL);
                }

                // Promotion rule "2" hides the same four states whose flags Customize clears under
                // that rule.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1);
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_GERA_BRINDE);
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1);
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1);
                }

                // The gift entry is also hidden without the gift module right, under promotion
                // rule "1", or for payment types "T" and "B".
                if (_direitoModuloBrinde == false || MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1" || _pedidoControle.CondicaoPagamento.IdfTipo == "T" || _pedidoControle.CondicaoPagamento.IdfTipo == "B")
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_GERA_BRINDE);
                }

                if (_direitoDescontoPorQuantidade == false || MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "0")
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1);
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBLProdEmOferta == false)
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_EM_OFERTA);
                }

                if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaCorProdutoSemEstoque || MDN_GlobalVars.ParametrosGlobais.IdfProdutosSemEstoque == "2")
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_SEMESTOQUE);
                }

                if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0")
                {
                    if (!(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM))
                    {
                        idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1);
                        idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1);
                    }
                }

                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "3")
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO);
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaEstoqueBaixo == false)
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO);
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoComSimilar == false)
                {
                    idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_COM_SIMILAR);
                }

            }

            // The checks from here apply in both modes, and they cover the states the derivation
            // list can show.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoCli == false)
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE);
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoMesCorrente == false)
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_POSITIVADO);
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO);
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "3")
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO);
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaEstoqueBaixo == false)
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO);
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoComSimilar == false)
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1);
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeLegendaProdFix == false)
            {
                idfNaoExibir.Add((int)EN_EstadoAplicacao.PRODUTO_PRECO_FIXO);
            }

            Intent intent = new Intent(this, typeof(AC_LegendaCores));
            // The legend type follows the derivation setting, matching which set of states
            // Customize applies to rows.
            intent.PutExtra(AC_LegendaCores.INTENT_E_IDF_LEGENDA, !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? (int)EN_TipoAplicacaoCores.LISTA_PRODUTOS_MD1: (int)EN_TipoAplicacaoCores.LISTA_PRODUTOS_DRV_MD1);
            intent.PutExtra(AC_LegendaCores.INTENT_E_IDF_NAO_EXIBIR, idfNaoExibir.ToArray());
            StartActivityForResult(intent, (int)EN_RequestCode.LEGENDA_CORES);
        }

        /// <summary>
        /// Opens the header of this existing order, marked as not new, with its client and route.
        /// The result returns under the CABECALHO request code.
        /// </summary>
        private void AbreCabecalho()
        {
            Intent vCabecalhoView = new Intent(this, typeof(AC_PedidoCabecalhoMD1));
            vCabecalhoView.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_COD_CLIENTE, _pedidoControle.Cliente.Codigo);
            vCabecalhoView.PutExtra(AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO, _pedidoControle.Codigo);
            vCabecalhoView.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_IDF_NOVO, false);
            vCabecalhoView.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_ROTEIRO, _pedidoControle.Roteiro.Codigo); 
            StartActivityForResult(vCabecalhoView, (int)EN_RequestCode.CABECALHO);
        }

		#endregion
	}
}
