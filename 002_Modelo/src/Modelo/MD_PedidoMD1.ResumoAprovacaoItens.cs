/*
 * Renders the items of an order awaiting approval as an HTML fragment for a summary report. The
 * method queries the items for the order's Codigo. It writes a header block whose optional rows
 * and columns depend on global and profile parameters and on the client. It then walks the query
 * rows and writes one block per item, repeating those optional parts under the same conditions and
 * in the same order. Every piece of HTML goes through MDN_GlobalVars.WriteLineHTML with the
 * builder and handle it received, so output order follows call order. Class members largura,
 * largCol and _fonteSizeHTML supply widths and font size, and flag_relCasasDecimais is overwritten
 * for each row.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Landix;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Content;
using Android.Locations;
using Android.Util;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {

        /// <summary>
        /// Writes the item section of the approval summary into builderResumo, passing both ref
        /// arguments unchanged to every WriteLineHTML call. The section has a column header block,
        /// optional payment condition group headers, and one product block per query row. The
        /// method opens and closes one outer table, so the caller receives balanced table markup
        /// for this section.
        /// </summary>
        void Rel_GeraItensResumoPedidoAprovacao(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // The method owns this table. It is sorted and iterated here and disposed at the end,
            // so callers get no access to it.
            Ldx_DbDataTable tQuery = MD_Equipe.SelecionaItensAprovacao(Codigo);

            bool flagExibeImagem;
            int heightImg = 0;
            int widthImg = 0;
            int rowsSezaWithImage = 2;

            flagExibeImagem = false;
            // The line break and the outer table opened next separate this section from whatever
            // the caller already wrote; the table is closed after the loop.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table width:" + largura + "; style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");

            //IDFLCONDPGTO
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                // With IdfLocalSelCondPgto equal to "1", items are grouped by payment condition.
                // This cell labels the group header cells that the loop emits before each group.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td colspan=\"2\" style=\"font-weight:bold; background-color: #0f5468; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\"> CONDIÇÃO DE PAGAMENTO </td>");
            };

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            if (flagExibeImagem)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width:" + widthImg + "; rowspan=\"" + rowsSezaWithImage.ToString() + "\"> IMAGEM </td>");
            }
            // The header block mirrors the per-item block line for line: product name row, then
            // optional derivation and commercial policy rows, then the two value tables. Headers
            // therefore sit in the same vertical position as the data they label.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:" + largura + "; font-weight:bold; background-color: #0f5468; color: #FFFFFF;\"> PRODUTO </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            //IDFUTILIZADERIVACAO
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // Shown only when derivations are in use; the loop adds a matching DSDRV row under
                // the same flag.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #0f5468; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>DERIVAÇÃO</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }

            //IDFREGRAPROMOCAOCOMBO
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                // Only the value "2" of IdfRegraPromocaoCombo shows this row; the loop prints
                // CDPOCO under the same test.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #0f5468; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td>POLITICA COMERCIAL</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"" + largura + "\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:" + largura + "; background-color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            // Devices narrower than 500 dp get abbreviated labels. For example, a 360 dp screen
            // shows "Vlr Tab" and a 600 dp screen shows "Valor de Tabela". The same threshold is
            // applied to each label in both header tables.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "Vlr Tab" : "Valor de Tabela") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "% Desc" : "% Desconto") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "Vlr Venda" : "Valor de Venda") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "Qtde" : "Quantidade") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "Vlr Total" : "Valor Total") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            // The second header table holds only optional columns. Each of the five tests below
            // must match, in the same order, the tests around the data cells in the loop, or
            // values would appear under the wrong heading.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:" + largura + "; background-color: #def3fa; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");

            //IDFCALCULAIPI
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\"center\" style=\"color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "IPI" : "Valor IPI") + "</td>");
            }

            //IDFCALCULAST
            if ((int)MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != 0)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\"center\" style=\"color: #105c73; width: " + largCol + ";\">" + ((MD_GlobalVars.WidthInDp < 500) ? "ST" : "Valor ST") + "</td>");
            }

            //IDFAPLICDESPACESSORIA
            if (Cliente.IdfAplicDespAcessoria)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\"center\" style=\"color: #105c73; width: " + largCol + "\">Desp. Acessória</td>");
            }

            //IDFCALCULOMARGEMBRUTA
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\"center\" style=\"color: #105c73; width: " + largCol + "\">" + ((MD_GlobalVars.WidthInDp < 500) ? "% Marg Bruta" : "% Margem Bruta") + "</td>");
            }

            //IDFPERMITEFRETEPEDIDO
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && IdfTipoFrete == "0" && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <td align=\"center\" style=\"color: #105c73; width: " + largCol + "\">Frete</td>");
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            // An empty spacer row separates the header block from the first item.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td> <br> </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

            //IDFEXIBEITENSNASEQUENCIAINSERCAO
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeItensNaSequenciaInsercao)
            {
                // Sorted once, before First(), so the row pointer does not move inside the loop.
                // The CDCNPG sort below replaces it, because the grouping below assumes rows
                // arrive ordered by payment condition.
                tQuery.Sort("NRSQIT");
            }

            //IDFLOCALSELCONDPGTO
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                // This sort is what makes the change-detection grouping in the loop correct. Rows
                // sharing a CDCNPG are adjacent, so each condition gets exactly one header.
                tQuery.Sort("CDCNPG");
            }

            // First is called after any sorting, so iteration starts at the first row in the final
            // order.
            tQuery.First();

            string colorBackgroundHTML;
            int flagRelCasasDecimaisToString;

            // Holds the CDCNPG of the previous row so that a group header is written only when the
            // code changes. For example, rows with codes 10, 10, 20 produce a header before the
            // first 10 and another before the 20.
            string flagCondPgto = "";
            // The body runs for the row selected by First before Next is called for the first
            // time. Each later pass follows a Next call that returned true.
            do
            {
                // IDFRAC equal to "1" marks a fractional quantity. The quantity cell is then
                // formatted with 3 decimals, otherwise with 0, while monetary cells use
                // NumCasasDecimais. A quantity of 2.5 keeps its fraction only when IDFRAC is "1".
                flag_relCasasDecimais = (tQuery.FieldByName("IDFRAC").AsString == "1");
                flagRelCasasDecimaisToString = flag_relCasasDecimais ? 3 : 0;

                // Reset to the same colour on every row. It sets the product row background and
                // the text colour of the value cells.
                colorBackgroundHTML = "#126b85";
                string codigoProduto = tQuery.FieldByName("CDPROD").AsString;
                // Leading zeros are removed only when the parameter is on and the code is numeric.
                // Round-tripping through Int64 turns "000123" into "123". A non-numeric code such
                // as "A0012" is printed unchanged. A numeric string beyond the Int64 range makes
                // ToInt64 throw an OverflowException.
                if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda && MD_GlobalVars.StringIsNumeric(codigoProduto))
                {
                    codigoProduto = System.Convert.ToString(System.Convert.ToInt64(codigoProduto));
                }

                //IDFLCONDPGTO
                if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
                {
                    // A header is written only on a change of code. The condition's description is
                    // therefore loaded once per group, not once per row.
                    if (flagCondPgto != tQuery.FieldByName("CDCNPG").AsString)
                    {
                        // Shows the code followed by the description from a new
                        // MD_CondicaoPagamento built from that code. The cell uses the row colour
                        // rather than the darker header colour.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td colspan=\"2\" style=\"font-weight:bold; background-color: " + colorBackgroundHTML + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">" + tQuery.FieldByName("CDCNPG").AsString + " - " + new MD_CondicaoPagamento(tQuery.FieldByName("CDCNPG").AsString).Descricao + "</td>");
                    }
                    // Updated on every row, including rows that produced no header, so the
                    // comparison is always against the immediately preceding row.
                    flagCondPgto = tQuery.FieldByName("CDCNPG").AsString;
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                if (flagExibeImagem)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td rowspan=\"" + rowsSezaWithImage.ToString() + "\"> ");
                    // The image source comes from Resumo_ObtemCaminhoImagem using the product,
                    // derivation and SKU codes of the current row.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <img src=\"" + Resumo_ObtemCaminhoImagem(tQuery.FieldByName("CDPROD").AsString, tQuery.FieldByName("CDDRV").AsString, tQuery.FieldByName("CDSKU").AsString) + "\" width=\"" + widthImg + "\" height=\"" + heightImg + "\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                }
                // Uses codigoProduto, which may have had its leading zeros stripped, rather than
                // the raw CDPROD field. The image path lookup above uses the raw field.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; background-color: " + colorBackgroundHTML + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">" + codigoProduto + " - " + tQuery.FieldByName("DSITEM").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

                //IDFUTILIZADERIVACAO
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Printed only under the same flag as the DERIVAÇÃO header row, so each item's
                    // derivation lines up with that header.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"background-color: " + colorBackgroundHTML + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">" + tQuery.FieldByName("DSDRV").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                }

                //IDFREGRAPROMOCAOCOMBO
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Shows the raw CDPOCO value under the POLITICA COMERCIAL header when
                    // IdfRegraPromocaoCombo is "2".
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"background-color: " + colorBackgroundHTML + "; color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">" + tQuery.FieldByName("CDPOCO").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; background-color: #FFFFFF; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                // The five fixed columns always appear, in header order: table value, discount
                // percent, sale value, quantity and total. Every column except quantity uses the
                // global NumCasasDecimais.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLTAB").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("PCDSAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLVEND").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                // The quantity is the only cell formatted with the per-row decimal count from
                // IDFRAC.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("QTDVND").DecimalFormatMilhar(flagRelCasasDecimaisToString).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                // The optional value table repeats the header tests in the same order. Adding,
                // removing or reordering a column requires the same change in both places.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; background-color: #def3fa; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");

                //IDFCALCULAIPI
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLIPI").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }

                //IDFCALCULAST
                if ((int)MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != 0)
                {
                    // Reads VLST under the same non-zero IdfCalculaST test used for the header.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLST").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }

                //IDFAPLICDESPACESSORIA
                if (Cliente.IdfAplicDespAcessoria)
                {
                    // Reads VLDPAC for the client-dependent accessory expense column.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VLDPAC").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }

                //IDFCALCULOMARGEMBRUTA
                if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("PCMARG").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }

                //IDFPERMITEFRETEPEDIDO
                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && IdfTipoFrete == "0" && MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                {
                    // Reads VRFRIT under the same four-part freight test as the header.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: " + colorBackgroundHTML + "; width: " + largCol + "\">" + tQuery.FieldByName("VRFRIT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            } while (tQuery.Next());

            // Closes the outer table opened before the header block, after the last item row.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            // Releases the query once all rows have been written.
            tQuery.Dispose();
        }

    }




}
