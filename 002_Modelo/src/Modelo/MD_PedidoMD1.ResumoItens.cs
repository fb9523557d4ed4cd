 /*
  * Renders the items section of an order summary as an HTML table, written line by line through
  * MDN_GlobalVars.WriteLineHTML. It first loads the sold products and works out the order-level
  * discount percentage from _vlrPedido and _vlrDescontoPePedido. It then writes a header block
  * whose columns depend on global parameters, profile parameters and the order's client, followed
  * by one block per item that repeats the same conditions in the same order so the values sit
  * under their labels. Layout values shared with the rest of the class (largura, largCol, nroCol,
  * _fonteSizeHTML) shape every cell, and the product table is sorted before it is walked and
  * disposed only after the closing tag.
  */
 using System;
using System.Linq;
using System.Text;
using System.Landix;
using System.IO.IsolatedStorage;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        /// <summary>
        /// Every piece of output goes through WriteLineHTML with the same builder and handle, so
        /// the order of the calls here is the order of the HTML. The method opens the outer table
        /// and closes it at the end, so callers get one self-contained table appended after
        /// whatever the builder already holds.
        /// </summary>
        private void Rel_GeraItensResumo(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // The selection is limited to sold products (EN_TipoSelecaoProduto.VENDIDOS). The
            // returned table is kept open for the whole method, because the item loop reads it row
            // by row, and is disposed only after the loop.
            Ldx_DbDataTable tDados = SelecionaProdutos("", EN_TipoSelecaoProduto.VENDIDOS, true, false, EN_EstadoAplicacao.NONE);
            // Order-level discount as a percentage of the order value. It stays 0 when proration
            // is off or the order value is zero, and every item then shows a zero prorated
            // discount. Example: a discount of 50 on an order of 1000 gives 5 (percent).
            decimal percDescPePed = 0;
            if (MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido && _vlrPedido != 0)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                {
                    // Rounding here uses NumCasasDecimais, so with 2 places a ratio of 3.3333
                    // percent becomes 3.33, and that rounded percentage is what each item's share
                    // is computed from. The division is only reached when _vlrPedido is non-zero.
                    percDescPePed = new Ldx_Object((_vlrDescontoPePedido / _vlrPedido) * 100).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
                else
                {
                    // Without the all-calculations rounding mode the percentage keeps full decimal
                    // precision. Each item's share is then rounded only when it is formatted for
                    // display, not when it is computed.
                    percDescPePed = (_vlrDescontoPePedido / _vlrPedido) * 100;
                }
            }

            // Only the image-summary profile flag can turn this on, and the else branch at the end
            // of the next block forces it to false.
            bool resumoContemImagem;
            int alturaImagem = 0;
            int larguraImagem = 0;
            // The base of 2 counts the product-name row and the values row that every item always
            // has. The rowspan of the image cell uses this count so the image spans the item's
            // whole block.
            int colspan = 2;

            if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensResumoPedido)
            {
                // A picture is shown only when the user has the product-image module right and the
                // platform is not WHANDHELD. The width and height below are still set when this is
                // false, and largCol is still recomputed.
                resumoContemImagem = MDN_Direitos.PossuiDireitoModulo(EN_Modulos.VIS_IMAGENS_PRODUTO) && MDN_GlobalVars.IdfPlataforma != ENN_IdfPlataforma.WHANDHELD;
                alturaImagem = 60;
                larguraImagem = 60;
                // The image width is subtracted from the screen width before the remainder is
                // shared across nroCol columns. For example, a width of 360 with nroCol 5 gives
                // (360 - 60) / 5 = 60. When the image profile flag is off, largCol keeps whatever
                // value it already had.
                largCol = ((MD_GlobalVars.WidthInDp - larguraImagem) / nroCol).ToString();
                // Each optional row (derivation, commercial policy) that is added per item also
                // widens the image's rowspan. With both on, colspan becomes 4.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    colspan += 1;
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                    colspan += 1;
            }
            else
            {
                resumoContemImagem = false;
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            // This outer table wraps both the header block and every item block, and it is closed
            // only after the item loop.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table width:" + largura + "; style=\u0022width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>");

            // When payment terms are picked per item, a payment-terms title cell is written ahead
            // of the header row. Items are later grouped under one heading per payment-terms code.
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td colspan=\u0022" + 2 + "\u0022 style=\u0022font-weight:bold; background-color: #0f5468; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022> CONDIÇÃO DE PAGAMENTO </td>");
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");

            // This placeholder cell takes the image column in the header so the label cells line
            // up with the item rows that carry an <img>.
            if (resumoContemImagem)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width:" + larguraImagem + "; rowspan=\u0022" + colspan.ToString() + "\u0022> IMAGEM </td>");
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\u0022width:" + largura + "; font-weight:bold; background-color: #0f5468; color: #FFFFFF;\u0022> PRODUTO </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            // These two optional header rows must use the same conditions as the matching per-item
            // rows further down. Otherwise the labels and the values shift out of line.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\u0022background-color: #0f5468; color: #FFFFFF;\u0022>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>DERIVAÇÃO</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\u0022background-color: #0f5468; color: #FFFFFF;\u0022>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>POLITICA COMERCIAL</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\u0022" + largura + "\u0022>");
            // The white inner table labels the price columns. Its column set must match the white
            // table written for each item: table value and % discount (unless hidden), then sale
            // value, quantity and total.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\u0022width:" + largura + "; background-color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            if (!MDN_GlobalVars.ParametrosPerfil.IdfHideTablePriceAndDiscountPercentage)
            {
                // Screens narrower than 500 dp get the short labels. The same threshold is used
                // for every label in this header.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "Vlr Tab" : "Valor de Tabela") + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "% Desc" : "% Desconto") + "</td>");
            }
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "Vlr Venda" : "Valor de Venda") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "Qtde" : "Quantidade") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "Vlr Total" : "Valor Total") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            // The light-blue inner table labels the extra columns. Each one appears under exactly
            // the same condition that adds its value cell in the per-item light-blue table, and in
            // the same order.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\u0022width:" + largura + "; background-color: #def3fa; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            if (MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + "\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "Desc Pé Ped" : "Desc. Pé Pedido") + "</td>");
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "IPI" : "Valor IPI") + "</td>");
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + ";\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "ST" : "Valor ST") + "</td>");
            }
            // This column depends on the order's client rather than on a global or profile
            // parameter, so two orders can produce different column sets.
            if (this.Cliente.IdfAplicDespAcessoria)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + "\u0022>Desp. Acessória</td>");
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + "\u0022>" + (MD_GlobalVars.WidthInDp < 500 ? "% Marg Bruta" : "% Margem Bruta") + "</td>");
            }
            // The freight column needs all four conditions at once: freight allowed on the order,
            // order freight type "0", global freight mode "4" and the carrier-display profile
            // flag. The item row repeats exactly this test.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && this.IdfTipoFrete == "0" && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\u0022center\u0022 style=\u0022color: #105c73; width: " + largCol + "\u0022>Frete</td>");
            }
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            // This blank spacer row separates the header block from the first item.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td> <br> </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao)
            {
                // Insertion order is applied before the payment-terms sort, so the CDCNPG
                // grouping below still takes precedence.
                tDados.Sort("NRSQIT");
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                tDados.Sort("CDCNPG");
            }
            // do/while writes the first row before calling Next, so it runs only when there is at
            // least one sold product.
            bool possuiItens = tDados.First();
            // corTable, nroCasasDecimais and the three discount values are set again for every
            // item inside the loop. codigoCondPagto instead carries over between items so a change
            // of payment terms can be detected.
            string corTable = "";
            int nroCasasDecimais = 0;
            string codigoCondPagto = "";
            // These hold one item's figures: the per-unit prorated discount, the unit value after
            // that discount, and that net value times the quantity.
            decimal vrDescPePedido = 0.00M, valBruto = 0.00M, vlrTotDescPe = 0.00M; //variaveis para o cálculo do desconto do  pé do pedido

            if (possuiItens)
            do
            {
                // The reset makes each item start from zero, so when proration is off the discount
                // cell is never fed a value left over from an earlier row.
                vrDescPePedido = 0.00M;
                valBruto = 0.00M;
                vlrTotDescPe = 0.00M;

                // The IDFRAC column decides how quantities are shown: "1" gives 3 decimal places
                // and anything else gives 0. The flag is stored in the shared field
                // flag_relCasasDecimais, which keeps the last item's value after the loop.
                flag_relCasasDecimais = tDados.FieldByName("IDFRAC").AsString == "1";
                nroCasasDecimais = flag_relCasasDecimais ? 3 : 0;

                corTable = "#126b85";

                // Rows whose IDCOMBO is "1" get a lighter heading colour. This colour is also
                // reused as the text colour of every value cell of the item.
                if (tDados.FieldByName("IDCOMBO").AsString == "1")
                {
                    corTable = "#2aa7ca";
                }
                string cdProd = tDados.FieldByName("CDPROD").AsString;
                // For purely numeric codes the leading zeros are removed by a round trip through
                // Int64, so "000123" is shown as "123". Only the displayed code changes; the image
                // lookup below still uses the raw CDPROD.
                if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda && MD_GlobalVars.StringIsNumeric(cdProd))
                {
                    cdProd = Convert.ToString(Convert.ToInt64(cdProd));
                }

                // A payment-terms heading is written whenever CDCNPG differs from the previous
                // item's code. Because codigoCondPagto starts empty, the first item gets one. This
                // relies on the CDCNPG sort above to keep each code's items together; unsorted
                // data would repeat headings.
                if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
                {
                    if (codigoCondPagto != tDados.FieldByName("CDCNPG").AsString)
                    {
                        // An MD_CondicaoPagamento is built from the code only to fetch its
                        // description for the heading, once per change of code and not once per
                        // item.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td colspan=\u0022" + 2 + "\u0022 style=\u0022font-weight:bold; background-color: " + corTable + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>"
                        + tDados.FieldByName("CDCNPG").AsString + " - "
                        + new MD_CondicaoPagamento(tDados.FieldByName("CDCNPG").AsString).Descricao + "</td>");
                    }
                    codigoCondPagto = tDados.FieldByName("CDCNPG").AsString;
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                if (resumoContemImagem)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td rowspan=\u0022" + colspan.ToString() + "\u0022> ");
                    // The image path is resolved from the product, derivation and SKU columns, and
                    // the cell uses the fixed 60 by 60 size set before the header.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <img src=\u0022" + Resumo_ObtemCaminhoImagem(tDados.FieldByName("CDPROD").AsString, tDados.FieldByName("CDDRV").AsString, tDados.FieldByName("CDSKU").AsString) + "\u0022 width=\u0022" + larguraImagem + "\u0022 height=\u0022" + alturaImagem + "\u0022>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\u0022font-weight:bold; background-color: " + corTable + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>" + cdProd + " - " + tDados.FieldByName("DSITEM").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                // These rows fill the derivation and commercial-policy rows that the header
                // labelled, using the DSDRV and CDPOCO columns, under the same conditions as the
                // header.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\u0022background-color: " + corTable + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>" + tDados.FieldByName("DSDRV").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                }
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\u0022background-color: " + corTable + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>" + tDados.FieldByName("CDPOCO").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\u0022100%\u0022>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\u0022width:100%; background-color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                // The table value and discount-percentage cells appear only when the header showed
                // their labels. Both are formatted with the global number of decimal places.
                if (!MDN_GlobalVars.ParametrosPerfil.IdfHideTablePriceAndDiscountPercentage)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLTAB").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("PCDSAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                // With proration on, the sale value, quantity and total are recomputed from the
                // order-level percentage instead of using the stored VLVEND and VLTOT as shown.
                if (MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido)
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    {
                        // The per-unit share is VLVEND times the percentage over 100, rounded to
                        // NumCasasDecimais. For example, VLVEND 20 at 5 percent gives 1.00. A zero
                        // percentage skips the calculation and gives zero directly.
                        vrDescPePedido = percDescPePed == decimal.Zero ? decimal.Zero : new Ldx_Object(tDados.FieldByName("VLVEND").AsDecimal * (percDescPePed / 100)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }
                    else
                    {//caso seja truncar
                        vrDescPePedido = percDescPePed == decimal.Zero ? decimal.Zero : tDados.FieldByName("VLVEND").AsDecimal * (percDescPePed / 100);
                    }
                    // Continuing the example: 20 - 1.00 = 19.00 per unit, and with QTDVND 3 the
                    // total is 57.00. The total is built from the net unit value, not read from
                    // VLTOT, and is not rounded before it is formatted.
                    valBruto = tDados.FieldByName("VLVEND").AsDecimal - vrDescPePedido;
                    vlrTotDescPe = valBruto * tDados.FieldByName("QTDVND").AsDecimal;

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + new Ldx_Object(valBruto).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("QTDVND").DecimalFormatMilhar(nroCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + new Ldx_Object(vlrTotDescPe).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                else
                {
                    // Without proration the stored sale value, quantity and total are shown
                    // unchanged. Quantity still uses the 0 or 3 decimal places chosen from IDFRAC.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLVEND").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("QTDVND").DecimalFormatMilhar(nroCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #FFFFFF; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\u0022width:100%; background-color: #def3fa; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\u0022>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                // This is the first cell of the light-blue table. It shows the per-unit prorated
                // discount worked out above, which is zero when the order-level percentage is
                // zero.
                if (MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + new Ldx_Object(vrDescPePedido).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                // Each cell below reads its own column (VLIPI, VLST, VLDPAC, PCMARG, VRFRIT). It
                // is guarded by the same test, in the same order, as its label in the header's
                // light-blue table.
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLIPI").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLST").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                if (this.Cliente.IdfAplicDespAcessoria)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VLDPAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("PCMARG").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                // This is the same four-part freight test as in the header, so the freight value
                // appears only where the Frete label was written.
                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && this.IdfTipoFrete == "0" && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\u0022center\u0022 style=\u0022background-color: #def3fa; color: " + corTable + "; width: " + largCol + "\u0022>" + tDados.FieldByName("VRFRIT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            } while (tDados.Next());

            // This closes the outer table opened before the header, after the last item or
            // straight after the header when there are no sold products.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");


            // The product table is disposed only here, after the last read in the loop.
            tDados.Dispose();
        }
    }
}
