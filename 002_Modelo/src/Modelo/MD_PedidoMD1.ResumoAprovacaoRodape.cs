/*
 * Builds the closing HTML sections of an order-approval summary report for the current order
 * (Codigo), appending each line through MDN_GlobalVars.WriteLineHTML to a StringBuilder and handle
 * passed by reference. Rel_GeraRodapeResumoPedidoAprovacao reads one row of totals from MD_Equipe
 * and writes a stack of one-row, two-cell tables. Whether each table appears depends on global
 * parameters, profile parameters, a user permission and customer flags.
 * Rel_GeraSumarioGrupoProdutoPedidoAprovacao writes a table of totals per product group, or
 * nothing when its query returns no records. VerificaMensagemResumoDescQuant decides whether a
 * quantity-discount summary message applies and fills two ref strings. Every table takes its width
 * from exibeColunaImagem, choosing larguraComImagem or largura, and its font size from
 * _fonteSizeHTML.
 */
using System;
using System.Linq;
using System.Text;
using System.Landix;
namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        #region 'RELATORIO FECHAMENTO PEDIDO'

        /// <summary>
        /// Writes the totals footer of the approval summary. Each label and value pair is its own
        /// single-row table with the same dark background, so the order of the if blocks below is
        /// the order of rows in the output, and moving a block moves its row. Values are read from
        /// Tb, except the two weight-based rows, which query MD_Equipe.PesoTotalPedidoAprovacao
        /// directly.
        /// </summary>
        private void Rel_GeraRodapeResumoPedidoAprovacao(ref StringBuilder builderResumo, ref System.IntPtr handle)
        {
            Ldx_DbDataTable Tb;
            // Fields are read from whatever row Tb is positioned on after this query. No First or
            // Next call is made in this method, so every row below reads that same header record.
            Tb = MD_Equipe.SelecionaCabecalhoPedidosAprovarResumo(Codigo);

            // The line break separates the footer from whatever the builder already holds when
            // this method is called.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

            // The item count row has no condition and always appears first.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Quantidade de Itens:</td>");
            // QTITPD is written with plain AsString and gets no decimal or thousands formatting,
            // unlike the value rows that follow.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("QTITPD").AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // The volume row depends only on the global flag IdfExibeVolumeTotal.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeVolumeTotal)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Volume Total de Itens:</td>");
                // QTDVND goes through DecimalFormatMilhar with NumCasasDecimais. The per-group
                // table further down prints the same field with 3 or 0 places instead.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("QTDVND").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            // This row is controlled by a permission, not a parameter. A new MDN_Direitos is built
            // for the user's profile and the DESCONTO_PE_PEDIDO module on each call, and only its
            // View right is checked.
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_PE_PEDIDO))).View)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Desconto Pé Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLDSPP").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // The FOB freight row needs three things: the profile allows freight on orders, the
            // order's IdfTipoFrete is "1", and the global IdfFrete is "1" or "2".
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && this.IdfTipoFrete == "1")
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "2")
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Frete FOB:</td>");
                    // Both freight rows read the same field, VLFRPD, and differ only in their
                    // label and in the conditions that select them.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLFRPD").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
            }

            // The CIF row needs IdfTipoFrete "0", a global IdfFrete of "3" or "4", and the profile
            // flag for showing the carrier. If any of these fails, no CIF row is written. For
            // example, with IdfTipoFrete "1" and IdfFrete "3", neither freight row appears.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && this.IdfTipoFrete == "0")
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "3" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Frete CIF:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLFRPD").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    }
                }
            }

            //Apresenta se calcular IPI ou calcular ST
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO || MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                //Identifica parametro cálculo de ipi
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
                {
                    // VLIPI is shown only when IPI is calculated. If only ST is on, this row is
                    // skipped, but the totals with and without taxes below are still written.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de IPI:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLIPI").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                //Identifica parametro de substituição tributaria
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
                {
                    // Every EN_Calculo_Sub_Tribu value other than NAO counts as calculating ST, so
                    // all those modes share this single VLST row.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de ST:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLST").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                // The accessory-expenses row depends on the order's customer, not on a parameter,
                // and the same block is repeated in the else branch. VLDPAC uses
                // DecimalFormatMilhar rather than DecimalFormatCurrency, so it is formatted
                // differently from the other money rows.
                if (Cliente.IdfAplicDespAcessoria)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de Despesas Acessórias:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLDPAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                // When taxes are calculated, the order value is shown as two rows: VLPED labelled
                // as the total without taxes, followed by VLFINA labelled as the total with taxes.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total sem Impostos:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLPED").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                // VLFINA is the same field the else branch labels as the order total, and the
                // value-per-weight row below divides it by the weight.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total com Impostos:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLFINA").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            else
            {
                // With neither IPI nor ST calculated, no tax rows are written and VLPED is not
                // shown. Only the optional accessory expenses and VLFINA, labelled as the order
                // total, appear.
                if (Cliente.IdfAplicDespAcessoria)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de Despesas Acessórias:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLDPAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total do Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLFINA").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // Weight comes from its own query on Codigo, not from Tb. It is written with plain
            // ToString, so NumCasasDecimais and the currency and thousands formatting do not apply
            // to it.
            if (MDN_GlobalVars.ParametrosPerfil.IdfApresentaPesoTotalResumo)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Peso Total:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + MD_Equipe.PesoTotalPedidoAprovacao(Codigo).ToString() + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // The ratio is computed here and wrapped in a new Ldx_Object, so it can pass through
            // the same DecimalFormatCurrency call that the Tb field values use.
            if (MDN_GlobalVars.ParametrosPerfil.IdfApresentaVlrTotalPorPeso)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total/Peso:</td>");
                // Guarded so an order with zero weight shows 0 instead of dividing by zero. The
                // numerator is VLFINA, which already includes ST and IPI, e.g. VLFINA 1080 over 40
                // kg gives 27 per kg. PesoTotalPedidoAprovacao is called twice here and once more
                // in the weight row, so each call queries it again.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(decimal.Zero < MD_Equipe.PesoTotalPedidoAprovacao(Codigo) ? Tb.FieldByName("VLFINA").AsDecimal / MD_Equipe.PesoTotalPedidoAprovacao(Codigo) : decimal.Zero).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // The gross margin row always prints a literal dash. Nothing is read from Tb or
            // computed for it, so turning this flag on adds only the label and the dash.
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Margem Bruta Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\"> - </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // VLPRECOMEDIO comes already computed from the header query, and nothing is derived
            // here.
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Preço Médio do Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("VLPRECOMEDIO").DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // PCDCMD is written with plain AsString and a percent sign appended. Its decimals are
            // whatever the field's string form gives, not NumCasasDecimais.
            if (MDN_GlobalVars.ParametrosPerfil.IdExiDescMedPed)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Desconto Médio do Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + Tb.FieldByName("PCDCMD").AsString + "%</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
        }

        /// <summary>
        /// Writes the breakdown by product group in three tables: a title bar, a lighter bar with
        /// column headers, and one data table with one row per record. The header and data tables
        /// repeat the 35, 35 and 30 percent column widths, so these must be changed together to
        /// keep the columns aligned.
        /// </summary>
        private void Rel_GeraSumarioGrupoProdutoPedidoAprovacao(ref StringBuilder builderResumo, ref System.IntPtr handle)
        {
            Ldx_DbDataTable Tb = MD_Equipe.SelecionaSumarioGrupoProdutosPedidosAprovacao(Codigo);
            // With no records, the table is disposed and the method returns before writing
            // anything, not even the leading line break, so an empty result adds nothing to the
            // builder.
            if (Tb.RecordCount <= 0)
            {
                Tb.Dispose();
                return;
            }

            // Moving to the first record is needed because the do-while loop reads the current row
            // before its first Next call. The check above ensures there is at least one record for
            // the loop to read.
            Tb.First();

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            // The title is a single cell spanning three columns, in a table of its own, so it does
            // not share column widths with the tables below.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\" colspan=\"3\">Resultado dos Produtos por Grupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0f5468; color: #FFFFFF; width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%; font-weight:bold;\">Descrição do Grupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:35%; font-weight:bold;\">Qtde. de produtos</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:30%; font-weight:bold;\">Vlr. total dos produtos</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // Only the opening tag is written here. The loop adds the rows, and the table is
            // closed after the loop.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");

            // Quantity decimals follow flag_relCasasDecimais: 3 places when it is set and 0 when
            // it is not. For example, a quantity of 12.5 is formatted with 3 places in the first
            // case and 0 in the second, while the value column still uses NumCasasDecimais.
            int CasasDecimalTotalizador = (flag_relCasasDecimais ? 3 : 0);

            do
            {
                // Each row holds the group description, the quantity QTDVND and the value VLTOT.
                // VLTOT uses DecimalFormatMilhar, not the DecimalFormatCurrency used for most
                // money values in the footer.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%; font-weight: bold;\">" + Tb.FieldByName("DSGRPR").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:35%;\">" + Tb.FieldByName("QTDVND").DecimalFormatMilhar(CasasDecimalTotalizador).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:30%;\">" + Tb.FieldByName("VLTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }
            while (Tb.Next());

            // This closes the data table opened before the loop, after the last record, and the
            // break then separates the section from whatever is written next.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            // Tb is disposed on both exits from this method: the early return when there are no
            // records, and here.
            Tb.Dispose();
        }

        /// <summary>
        /// Returns whether the quantity-discount summary message applies. When it does, retorno
        /// receives the message and itensFiltro the item filter, both from
        /// MensagemResumoDescontoQuantidade.
        /// </summary>
        public bool VerificaMensagemResumoDescQuant(ref string retorno, ref string itensFiltro)
        {
            // Both ref strings are cleared first, so when the method returns false the caller gets
            // empty strings rather than whatever it passed in.
            retorno = "";
            itensFiltro = "";

            //Verifica se a regra de desconto por quantidade está ligada e se está definido o parametro para mostrar a mensagem.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "1" && MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgResumoDescQuantFechamento)
            {
                // The message and the item filter come from MensagemResumoDescontoQuantidade; true
                // is returned even if the message it builds is empty.
                retorno = MensagemResumoDescontoQuantidade(ref itensFiltro);
                // The global rule must equal "1" and the profile flag must be on; with either one
                // off, this branch is skipped.
                return true;
            }
            // On false, MensagemResumoDescontoQuantidade is never called, and both strings stay
            // empty from the reset above.
            return false;
        }
        #endregion 'RELATORIO FECHAMENTO PEDIDO'
    }
}
