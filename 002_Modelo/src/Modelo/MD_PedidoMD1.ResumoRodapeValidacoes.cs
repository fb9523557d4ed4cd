/*
 * Builds two HTML summary sections of an order report and checks whether an order may be opened
 * for the current client. The two private report methods append markup through
 * MDN_GlobalVars.WriteLineHTML, passing the same StringBuilder and handle by reference so that
 * each call continues the output in order. Rel_GeraRodapeResumo emits one single-row table per
 * totals line, and global and profile parameters decide which lines appear.
 * Rel_GeraSumarioGrupoProduto emits a title, a header and one row per group record. The three
 * public validation methods each return an EN_ResultadoValidacao from the Cliente object and the
 * parameter sets, and they fill the ref message only when the result is not VALIDADO.
 */
using System;
using System.Linq;
using System.Text;
using System.Landix;


namespace Modelo
{
    /// <summary>
    /// Classe Filha da MD_Pedido
    /// Sua estrutura deve ser idêntica a da classe pai
    /// A diferença se encontra nos métodos que irão operar de forma diferente com o banco de dados
    /// Que estarão implementados nesta e não na MD_Pedido.
    /// </summary>
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        #region rel_GeraRodapeResumo
        /// <summary>
        /// Método responsável pela geração do rodapé do pedido.
        /// </summary>
        /// <param name="builderResumo">
        /// Variável na qual é armazenado o corpo do texto em html
        /// </param>
        /// <param name="handle">
        /// Variável que representa o nome do arquivo em que sera sendo armazenado o texto
        /// </param>
        private void Rel_GeraRodapeResumo(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // The line break separates the footer from whatever was written before it. Every later
            // row is its own table with the same style. Its width comes from larguraComImagem when
            // the image column is shown and from largura otherwise, so the footer lines up with
            // the item table above it.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Quantidade de Itens:</td>");
            // The item count is printed with plain ToString. It does not go through the Ldx_Object
            // thousands and decimal formatting that the other values in this footer use.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + QtdTotalItens.ToString() + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // The volume row appears only when the global parameter enables it.
            // VolumeItensNegociados() is formatted as a plain number with NumCasasDecimais places,
            // not as currency.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeVolumeTotal)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Volume Total de Itens:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VolumeItensNegociados()).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            // vlrf is the signed freight used only in the "Vlr Total sem Impostos" sum further
            // down. When the profile shows the carrier and IdfTipoFrete is "0", it is VlrFrete
            // itself. Otherwise it is +VlrFrete when global IdfFrete is "1" and -VlrFrete for any
            // other value. Example: VlrFrete 50, IdfTipoFrete "1" and IdfFrete "2" give vlrf =
            // -50, which lowers that total by 50.
            decimal vlrf = 0;
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && IdfTipoFrete == "0")
            {
                vlrf = VlrFrete;

            }
            else
            {
                vlrf = MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" ? VlrFrete : -VlrFrete;
            }
            // The order-level discount row is shown only when the user's profile has view rights
            // on the DESCONTO_PE_PEDIDO module. VlrDescontoPePedido is still subtracted in the
            // "sem Impostos" total whether or not this row is shown.
            if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_PE_PEDIDO)).View)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Desconto Pé Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrDescontoPePedido).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // The "Frete FOB" row requires three things: the profile allows freight on the order,
            // IdfTipoFrete is "1", and global IdfFrete is "1" or "2". It shows VlrFrete as stored,
            // not the signed vlrf.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && IdfTipoFrete == "1")
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "2")
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Frete FOB:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrFrete).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }
            }


            // The "Frete CIF" row requires the profile to allow freight, IdfTipoFrete to be "0"
            // and global IdfFrete to be "3" or "4". The profile must also show the carrier. As
            // with the FOB row, the unsigned VlrFrete is printed.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && IdfTipoFrete == "0")
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "3" || MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Frete CIF:</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrFrete).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                    }
                }

            }
                      

            // When ST or IPI calculation is on, this branch writes the IPI and ST rows as each is
            // enabled, then accessory expenses, then both a pre-tax total and a with-tax total.
            // Otherwise the else branch writes only accessory expenses and a single "Vlr Total do
            // Pedido" row. Both branches show VlrFinal as the last value.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO || MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
            {
                // IPI and ST are tested again separately because the outer condition only says
                // that at least one of them is enabled.
                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de IPI:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrIPI).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de ST:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrST).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                // The accessory-expenses row depends on the client's IdfAplicDespAcessoria flag.
                // DespesasAcessoriasItensPedido() is called again here and in the total below, and
                // the total adds it whether or not this row is shown.
                if (Cliente.IdfAplicDespAcessoria == true)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de Despesas Acessórias:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(DespesasAcessoriasItensPedido()).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total sem Impostos:</td>");
                // The pre-tax total is VlrPedido + expenses - VlrDescontoComissaoVendedor -
                // VlrDescontoPePedido + vlrf. Example: 1000 + 20 - 10 - 30 + (-50) = 930. The
                // value is then formatted as currency with NumCasasDecimais places.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrPedido + DespesasAcessoriasItensPedido() - VlrDescontoComissaoVendedor - VlrDescontoPePedido + vlrf).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total com Impostos:</td>");
                // VlrFinal is read as it stands; nothing in this method derives it from the values
                // printed above.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrFinal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
            else
            {
                // In the branch without taxes, the expense row is written under the same client
                // flag as in the tax branch. No pre-tax line follows.
                if (Cliente.IdfAplicDespAcessoria == true)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total de Despesas Acessórias:</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(DespesasAcessoriasItensPedido()).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                }

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total do Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrFinal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            // The total weight always uses three decimal places, independent of NumCasasDecimais.
            if (MDN_GlobalVars.ParametrosPerfil.IdfApresentaPesoTotalResumo)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Peso Total:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(PesoTotal()).DecimalFormatMilhar(3).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }


            // The value-per-weight row is controlled by its own profile flag and does not depend
            // on the total-weight row being shown.
            if (MDN_GlobalVars.ParametrosPerfil.IdfApresentaVlrTotalPorPeso)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Vlr Total/Peso:</td>");
                // The guard avoids dividing by zero: a PesoTotal() of zero or less prints 0.
                // Example: VlrPedido 900, VlrST 60, VlrIPI 40 and PesoTotal 250 give 1000 / 250 =
                // 4. PesoTotal() is evaluated once for the test and again for the division. VlrST
                // and VlrIPI are added even when their rows are hidden.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(PesoTotal() > 0 ? ((VlrPedido + VlrST + VlrIPI) / PesoTotal()) : 0).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }


            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Margem Bruta Pedido:</td>");
                // PerMargemPedido is formatted as a number, and the percent sign is appended as
                // literal text after the cell value.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(PerMargemPedido).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalcExibePrMedioPed)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Preço Médio do Pedido:</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + new Ldx_Object(VlrPrecoMedio).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdExiDescMedPed)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + "; background-color: #0b3a48; color: #FFFFFF;\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\" style=\"font-weight:bold; width:60%;\">Desconto Médio do Pedido:</td>");
                // DescMediPed is printed with plain ToString and a literal percent sign, without
                // the Ldx_Object decimal formatting.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"right\">" + DescMediPed.ToString() + "%</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            }
        }
        #endregion

        #region rel_GeraSumarioGrupoProduto
        /// <summary>
        /// Método responsável pela geração do rodapé referente ao resultado dos produtos por grupo
        /// </summary>
        /// <param name="builderResumo">
        /// Variável na qual é armazenado o corpo do texto em html
        /// </param>
        /// <param name="handle">
        /// Variável que representa o nome do arquivo em que sera sendo armazenado o texto
        /// </param>
        private void Rel_GeraSumarioGrupoProduto(ref StringBuilder builderResumo, ref IntPtr handle)
        {
            // The group summary comes back as a data table. When it has no records, the table is
            // disposed and the method returns before writing anything, so empty orders get neither
            // the title nor the header.
            Ldx_DbDataTable listaGrupo = this.SelecionaSumarioGrupoProdutos();
            if (listaGrupo.RecordCount <= 0)
            {
                listaGrupo.Dispose();
                return;
            }
            // First() positions the cursor on the first record. The do-while below writes that row
            // before Next() is tested, which is correct only because the empty case has already
            // returned.
            listaGrupo.First();
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            // The title row spans three columns and is styled like the footer rows, with the same
            // width rule.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0b3a48; color: #FFFFFF; width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\" colspan=\"3\">Resultado dos Produtos por Grupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // Column header widths are 35, 25 and 20 percent, plus a fourth 20 percent "Peso
            // Total" cell when the profile flag is set. This table uses a different background
            // from the title table.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0f5468; color: #FFFFFF; width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%; font-weight:bold;\">Descrição do Grupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:25%; font-weight:bold;\">Qtde. de produtos</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:20%; font-weight:bold;\">Vlr. total dos produtos</td>");
            if (MDN_GlobalVars.ParametrosPerfil.IdfDisplaysTotalWeightByProductGroup)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:20%; font-weight:bold;\">Peso Total</td>");
            }
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            // Data rows share one table that is separate from the header table. Column alignment
            // therefore depends on the cell widths written in each row, not on a shared table
            // structure.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:" + (this.exibeColunaImagem ? this.larguraComImagem : this.largura) + "; font-family: Tahoma; font-size:" + this._fonteSizeHTML + ";\">");
            // Quantities are shown with three decimal places when flag_relCasasDecimais is set and
            // with none otherwise. Values use NumCasasDecimais.
            int int_flag_relCasasDecimais = (this.flag_relCasasDecimais) ? 3 : 0;
            do
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                // The row reads columns DSGRPR, QTDVND, VLTOT and QTPESO by name, so
                // SelecionaSumarioGrupoProdutos must return columns with exactly those names.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%; font-weight: bold;\">" + listaGrupo.FieldByName("DSGRPR").AsString + "</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:25%;\">" + listaGrupo.FieldByName("QTDVND").DecimalFormatMilhar(int_flag_relCasasDecimais).AsString + "</td>");//Decimal Format
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:20%;\">" + listaGrupo.FieldByName("VLTOT").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");//Decimal Format
                // The weight cell is written under the same profile flag as its header cell, which
                // keeps the header and data rows at the same cell count.
                if (MDN_GlobalVars.ParametrosPerfil.IdfDisplaysTotalWeightByProductGroup)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"width:25%;\">" + listaGrupo.FieldByName("QTPESO").DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                }
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            } while (listaGrupo.Next());
            // The loop ends when Next() returns false, after the last record has been written. The
            // table is then closed and followed by a break.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            // The data table is disposed here on the non-empty path, matching the early disposal
            // on the empty path.
            listaGrupo.Dispose();
        }
        #endregion

        #region Verificações de tela
        /// <summary>
        /// A client who is not blocked yields VALIDADO and leaves msg unchanged. For a blocked
        /// client, the profile flag IdfPedidoClienteBloqueado chooses CONFIRMA, which asks whether
        /// to continue, or INVALIDADO, which forbids the sale.
        /// </summary>
        public EN_ResultadoValidacao ValidaAberturaPedidoClienteBloqueado(ref String msg)
        {
            if (Cliente.Bloqueado())
            {
                // The reason text starts empty, so a blank reason simply drops the "Motivo" line
                // below.
                String msgBloqueio = "";


                // The reason comes from the client's MotivoBloqueio record when the global
                // block-table parameter is set, and from DescricaoMotivoBloqueio() otherwise.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
                    msgBloqueio = Cliente.MotivoBloqueio.Descricao;
                else
                    msgBloqueio = Cliente.DescricaoMotivoBloqueio();

                if (MDN_GlobalVars.ParametrosPerfil.IdfPedidoClienteBloqueado)
                {
                    msg = "O cliente se encontra bloqueado!\n\n";
                    // The reason is added only when the profile sets IdfValidaRestricoesTabCli and
                    // the text is not empty. Example result: "O cliente se encontra
                    // bloqueado!\n\nMotivo: X\n\nDeseja continuar?".
                    if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli == true && msgBloqueio != "")
                        msg += "Motivo: " + msgBloqueio + "\n\n";
                    msg += "Deseja continuar?";
                    return EN_ResultadoValidacao.CONFIRMA;
                }
                else
                {
                    msg = "Cliente bloqueado!\n\n";
                    // The forbidding message follows the same rule for including the reason as the
                    // confirming one.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli == true && msgBloqueio != "")
                        msg += "Motivo: " + msgBloqueio + "\n\n";
                    msg += "É proibida a venda para clientes bloqueados!";
                    return EN_ResultadoValidacao.INVALIDADO;
                }
            }

            return EN_ResultadoValidacao.VALIDADO;
        }

        /// <summary>
        /// IdfValidaRestricoesTabCli chooses the source. When it is false, the overdue count and
        /// tolerance are computed through Cliente.QtdeTitulosVencidos. When it is true, only the
        /// stored client flag IdfTitulosVencidos is checked. In both paths,
        /// IdfPedInadimplenciaVencida turns an overdue client into CONFIRMA instead of INVALIDADO.
        /// </summary>
        public EN_ResultadoValidacao ValidaAberturaPedidoTitulosVencidos(ref String mensagem)
        {

            if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
            {
                int outTolerancia;

                // outTolerancia receives the tolerance in days and is used only in the messages.
                // Any positive count triggers the check.
                Int32 qtdeTitulosVencido = Cliente.QtdeTitulosVencidos(out outTolerancia);

                if (qtdeTitulosVencido > 0)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                    {
                        // Example: 2 titles and a tolerance of 5 give "Cliente possui 2 título(s)
                        // vencido(s) a pelo menos 5 dia(s) além do permitido." followed by the
                        // question.
                        mensagem = "Cliente possui " + qtdeTitulosVencido + " título(s) vencido(s) a pelo menos " + outTolerancia + " dia(s) além do permitido." +
                                   "\nDeseja continuar?";
                        return EN_ResultadoValidacao.CONFIRMA;
                    }
                    else
                    {
                        mensagem = "Proibido realizar pedido para clientes com títulos vencidos a mais de " + outTolerancia + " dia(s) de inadimplência!";
                        return EN_ResultadoValidacao.INVALIDADO;
                    }
                }
                else
                {
                    return EN_ResultadoValidacao.VALIDADO;
                }
            }
            else
            {
                // On the flag path, only the exact string "1" counts as overdue; any other value,
                // including empty, validates.
                if (Cliente.IdfTitulosVencidos == "1")
                {

                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                    {
                        mensagem = "Cliente possui título(s) vencido(s).\nDeseja continuar?";
                        return EN_ResultadoValidacao.CONFIRMA;
                    }
                    else
                    {
                        mensagem = "Proibido realizar pedido para clientes com títulos vencidos!";
                        return EN_ResultadoValidacao.INVALIDADO;
                    }
                }
                else
                {
                    return EN_ResultadoValidacao.VALIDADO;
                }
            }
        }

        /// <summary>
        /// The credit check uses the same switch on IdfValidaRestricoesTabCli: a computed balance
        /// when it is false, the stored flag IdfLimiteCreditoEstourado when it is true.
        /// IdfPedExcedLimCredito decides between allowing and forbidding the sale.
        /// </summary>
        public EN_ResultadoValidacao ValidaAberturaPedidoLimiteCredito(ref String msg)
        {
            if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
            {
                // Only a negative balance counts as exceeded. A balance of exactly zero validates.
                Decimal saldo = Cliente.LimiteCredito();
                if (saldo < 0)
                {
                    // When exceeding is allowed on the computed path, the result is ALERTA rather
                    // than CONFIRMA. The message lists credit, open titles, pending orders and the
                    // balance, and the client value methods are called again to build it.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                    {
                        msg = "Cliente com limite de crédito excedido, mas a venda é permitida!\n\nValor do Crédito: " + new Ldx_Object(Cliente.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTítulos em Aberto: " + new Ldx_Object(Cliente.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTotal de Pedidos: " + new Ldx_Object(Cliente.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nSaldo: " + new Ldx_Object(saldo).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        return EN_ResultadoValidacao.ALERTA;
                    }
                    else
                    {
                        // The forbidding message repeats the same four currency figures, each
                        // formatted with NumCasasDecimais.
                        msg = "Proibido realizar pedido com limite de crédito do cliente excedido!\n\nValor do Crédito: " + new Ldx_Object(Cliente.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTítulos em Aberto: " + new Ldx_Object(Cliente.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nTotal de Pedidos: " + new Ldx_Object(Cliente.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\nSaldo: " + new Ldx_Object(saldo).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        return EN_ResultadoValidacao.INVALIDADO;
                    }
                }
                else
                {
                    return EN_ResultadoValidacao.VALIDADO;
                }
            }
            else
            {
                // On the stored-flag path, exceeding the limit yields CONFIRMA when allowed, not
                // ALERTA, and the message carries no figures. Only the string "1" counts as
                // exceeded.
                if (Cliente.IdfLimiteCreditoEstourado == "1")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                    {
                        msg = "Cliente com limite de crédito excedido.\nDeseja continuar?";
                        return EN_ResultadoValidacao.CONFIRMA;
                    }
                    else
                    {
                        msg = "Proibido realizar pedido com limite de crédito do cliente excedido!";
                        return EN_ResultadoValidacao.INVALIDADO;
                    }
                }
                else
                {
                    return EN_ResultadoValidacao.VALIDADO;
                }
            }
        }
        #endregion
    }
}
