/*
 * Builds the HTML and envelope for a quote, and answers item queries for this order: SQL totals,
 * the next item sequence, status updates, freight, and a copy made from an invoice. The quote
 * writers pass HTML fragments to OrcamentoPedido_HTML_Escrever on a shared FileStream. The
 * observation fragment closes the main table, and the footer closes body and html, so these two
 * come last. The envelope then attaches the file at CaminhoArquivoOrcamentoPedido as text/html.
 * The approval summary instead collects lines in a StringBuilder through WriteLineHTML.
 * DefineMedidas sets the shared width and image-column fields that the summary header reads. Every
 * SQL string is built by concatenation, with text values passed through EscapaSql.
 */
using System;
using System.Landix;
using System.Text;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        /// <summary>
        /// Escreve observação do orçamento do pedido e alguns outros campos obrigatórios
        /// </summary>
        /// <param name="streamArquivo"></param>
        /// <param name="mensagemErro"></param>
        /// <returns></returns>
        private bool OrcamentoPedido_HTML_EscreverObservacao(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // Stays empty when the profile has no observation text, so only the table close below
            // is written.
            string html = string.Empty;

            //Observação do orçamento
            if (!string.IsNullOrEmpty(MDN_GlobalVars.ParametrosPerfil.DesObservacaoEmailOrcamento.Trim()))
            {
                // The observation is trimmed both for the emptiness test and for the output, so
                // text made only of spaces produces no OBSERVAÇÕES block.
                html = " <tr> \n" +
                       "    <td> \n" +
                       "       <div class='borda'> \n" +
                       "          <h3>OBSERVAÇÕES</h3> \n" +
                       "          <p>" + MDN_GlobalVars.ParametrosPerfil.DesObservacaoEmailOrcamento.Trim() + "</p> \n" +
                       "       </div> \n" +
                       "    </td> \n" +
                       " </tr> \n";
            }

            // Runs in every case, so this method ends the table opened by earlier writes and must
            // follow them.
            html += "</table> \n";

            // Returns the write helper's result; on failure the helper's message is left in
            // mensagemErro.
            return OrcamentoPedido_HTML_Escrever(streamArquivo, html, ref mensagemErro);
        }

        /// <summary>
        /// Escreve o fechamento do html com as tags tbody e html para finalizar o HTML.
        /// </summary>
        /// <param name="streamArquivo"></param>
        /// <param name="mensagemErro"></param>
        /// <returns></returns>
        private bool OrcamentoPedido_HTML_EscreveRodapeHtml(System.IO.FileStream streamArquivo, ref string mensagemErro)
        {
            // The year is read from the clock at write time. The closing body and html tags make
            // this the final fragment of the document.
            string html = "        <table width=\"1024px\" align=\"center\" border=\"0\" cellspacing=\"10\"> \n" +
                          "            <tr> \n" +
                          "                <td align=\"right\"> \n" +
                          "                    <small>FLX &copy; 2000-" + DateTime.Now.Year.ToString() + " Empresa Exemplo - <a href=\"http://www.fornecedor.example\" target=\"_blank\"> http://www.fornecedor.example </a> </small> \n" +
                          "                </td> \n" +
                          "            </tr> \n" +
                          "        </table> \n" +
                          "    </body> \n" +
                          "</html> \n";

            return OrcamentoPedido_HTML_Escrever(streamArquivo, html, ref mensagemErro);
        }

        /// <summary>
        /// Converts an item weight with a factor: "0" multiplies by the factor, and every other
        /// value, null included, divides by it. Example: peso 2, fator 3, qtdNeg 4 gives 24 with
        /// "0" and about 2.6667 otherwise. Outside "0", a fator of zero throws
        /// DivideByZeroException.
        /// </summary>
        private decimal CalculaPesoItem(string idfFator, decimal peso, decimal fator, decimal qtdNeg)
        {
            decimal pesoLiquido;

            pesoLiquido = 0;

            if (idfFator == "0") //Ímpar
            {
                pesoLiquido = peso * fator * qtdNeg;
            }
            else //Par
            {
                pesoLiquido = peso / fator * qtdNeg;
            }

            return pesoLiquido;
        }

        /// <summary>
        /// Returns SalvarArquivo's result, so a failed save shows up as false together with
        /// mensagemErro.
        /// </summary>
        private bool OrcamentoPedido_Envelope_GerarEnvelope(ref string mensagemErro)
        {
            MDN_Envelope oEnvelope = new MDN_Envelope(CaminhoEnvelopeOrcamentoPedido);
            oEnvelope.Criacao = DateTime.Now;

            //Define o destinatário
            if (string.IsNullOrEmpty(DsEmailOrcamento.Trim()) || !MDN_GlobalVars.ParametrosPerfil.IdfConfirmaEmailOrcamento)
            {
                // Mode "2" sends to the e-mails registered for the client's state. The code falls
                // back to the client code when that lookup returns empty.
                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteEnviarEmailOrcamento.Equals("2"))
                {
                    if (!string.IsNullOrEmpty(MD_Cliente.EmailsDoEstado(Cliente.Codigo)))
                    {
                        oEnvelope.Para = MD_Cliente.EmailsDoEstado(Cliente.Codigo);
                    }
                    else
                    {
                        oEnvelope.Para = Cliente.Codigo;
                    }
                }
                else
                {
                    oEnvelope.Para = Cliente.Codigo;
                }
            }
            else
            {
                // Recipients are separated by a semicolon. Example: code C1 and e-mail rep@x gives
                // "C1;rep@x".
                oEnvelope.Para = Cliente.Codigo + ";" + DsEmailOrcamento; //Adiciona também o email do representante/coordenador.
            }

            //Define o Remetente
            oEnvelope.Remetente = MDN_GlobalVars.Usuario.Equipe.Codigo;
            oEnvelope.Assunto = "Orçamento de pedido";

            //Adiciona os Slots necessários
            oEnvelope.AdicionarSlot("PROCESSAR", "PROPOSTA_ORCAMENTO");

            //Adiciona o arquivo do Orçamento
            oEnvelope.AdicionarObjeto(CaminhoArquivoOrcamentoPedido, "text/html");


            //Gera o Arquivo
            return oEnvelope.SalvarArquivo(ref mensagemErro);
        }

        /// <summary>
        /// Any exception from Close is swallowed, so closing never stops the caller, and a failed
        /// close is not reported.
        /// </summary>
        private void OrcamentoPedido_HTML_FecharStream(System.IO.FileStream streamArquivo)
        {
            try
            {
                streamArquivo.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// NroColunasItensResumo refreshes the shared nroCol and largCol fields. The image column
        /// is only turned on when validaImagem is true and the profile, module right and platform
        /// allow it. Passing false leaves exibeColunaImagem unchanged.
        /// </summary>
        private void DefineMedidas(Boolean validaImagem)
        {
            NroColunasItensResumo(ref nroCol, ref largCol);
            largura = (nroCol * Convert.ToDouble(largCol)).ToString();
            larguraComImagem = Convert.ToDouble(largura).ToString();
            // Both widths end as "100%", so the header table spans the full width whatever the
            // column count.
            largura = "100%";
            larguraComImagem = "100%";

            if (validaImagem && MDN_GlobalVars.ParametrosPerfil.idfExibeImagensResumoPedido && MDN_Direitos.PossuiDireitoModulo(EN_Modulos.VIS_IMAGENS_PRODUTO) && MDN_GlobalVars.IdfPlataforma != ENN_IdfPlataforma.WHANDHELD) exibeColunaImagem = true;
        }

        private void NroColunasItensResumo(ref int nroCol, ref string largCol)
        {
            // Five base columns, plus one for each enabled option, for a maximum of 11.
            int nCol = 5;

            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI)
                nCol++;
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO)
                nCol++;
            if (MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido)
                nCol++;
            if (Cliente.IdfAplicDespAcessoria)
                nCol++;
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                nCol++;
            // The freight column needs all four conditions: freight allowed, order freight type
            // "0", global freight mode "4" and carrier display on.
            if ((MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && this.IdfTipoFrete == "0") && (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido))
                nCol++;

            // Example: with IPI and gross margin enabled, nCol is 7. A WidthInDp of 700 then gives
            // a per-column width of 100.
            largCol = (MD_GlobalVars.WidthInDp / nCol).ToString();
            nroCol = nCol;
        }

        /// <summary>
        /// Retorna o próximo número de sequência de item do pedido
        /// </summary>
        /// <returns></returns>
        public int GetProximoNroSequencia()
        {
            // The next sequence is the highest NRSQIT of this order's items plus one, so gaps are
            // not reused. Example: 1, 2 and 5 give 6. An order with no items starts at 1.
            string comando = "";

            comando = " SELECT NRSQIT " +
                      " FROM TMVSITE " +
                      " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

            Ldx_DbDataTable oDataTable = Persistencia.Conexao.Connection.SelectTable(comando);

            if (oDataTable.RecordCount > 0)
            {
                return (new Ldx_Object(oDataTable.Compute("MAX(NRSQIT)", "").ToString()).AsInteger + 1);
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Soma o valor de tabela de todos os itens deste pedido
        /// </summary>
        public decimal SomaValorTabelaItens()
        {
            // Adds table price times quantity over all items. Example: 10×3 and 5×2 give 40. The
            // method returns 0 only when the query returns no row.
            string comando = "";

            comando = " SELECT SUM(VLTAB * QTDVND) AS VLTAB_TOTAL " +
                      " FROM TMVSITE " +
                      " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

            Ldx_DbDataTable oDataTable = Persistencia.Conexao.Connection.SelectTable(comando);

            if (oDataTable.RecordCount > 0)
            {
                return oDataTable.FieldByName("VLTAB_TOTAL").AsDecimal;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Atualiza todos os itens do pedido com codPoliticaAtual para o Status passado por parametro
        /// </summary>
        /// <param name="status"></param>
        /// <param name="codPoliticaAtual"></param>
        /// <returns></returns>
        public bool AtualizaStatusItensPolitica(EN_IdfStatusPoliticaComercial status, String codPoliticaAtual)
        {
            // The enum is stored as its integer value in text. Only items of this order under the
            // given commercial policy change.
            string comando = " UPDATE TMVSITE " +
                             " SET IDSTPC = '" + ((int)status).ToString() +
                             "' WHERE CDPED = '" + EscapaSql(Codigo) +
                             "'   AND CDPOCO = '" + EscapaSql(codPoliticaAtual) + "' ";
            // Any non-negative row count counts as success, so an update that matches no items
            // still returns true.
            return Persistencia.Conexao.Connection.Execute(comando) >= 0;
        }

        /// <summary>
        /// Efetua uma cópia de um pedido usando o número da nota dele como base
        /// </summary>
        /// <param name="nroNota"></param>
        public bool EfetuaCopiaPedido(string nroNota)
        {
            //Validação da Cópia
            string comando = "SELECT CDCNPG, CDFRM " +
                             "  FROM TMVOCNFS " +
                             " WHERE CDNF  = '" + EscapaSql(nroNota) + "'";

            // Payment condition and form come from the invoice header. Without that header the
            // method returns false before inserting anything.
            Ldx_DbDataTable oDataTable = Persistencia.Conexao.Connection.SelectTable(comando);

            //Atribuir ao objeto
            if (oDataTable.RecordCount > 0)
            {
                //Condição
                MD_CondicaoPagamento oCondicao = new MD_CondicaoPagamento(oDataTable.FieldByName("CDCNPG").AsString);
                // An empty condition leaves the current CondicaoPagamento and FormaPagamento as
                // they are, and the copy still goes ahead.
                if (!oCondicao.IsEmpty)
                {
                    this.CondicaoPagamento = oCondicao;

                    //Forma
                    if (!oCondicao.IdfSuprimeFormaPag)
                    {
                        MD_FormaPagamento oForma = new MD_FormaPagamento(oDataTable.FieldByName("CDFRM").AsString);
                        oForma = new MD_FormaPagamento(oDataTable.FieldByName("CDFRM").AsString);
                        if (!oForma.IsEmpty)
                        {
                            this.FormaPagamento = oForma;
                        }
                    }
                }
                // The copy gets the current user's team, today's date, a new GUID in CodMW, the
                // profile's company, ABERTO status and the copied flag. It does not keep the
                // source values.
                this.Equipe = new MD_Equipe(MDN_GlobalVars.Usuario.Equipe.Codigo);
                this.DataPedido = DateTime.Now;
                this.CodMW = Guid.NewGuid().ToString();
                this.CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa;
                this.IdfStatus = ENN_StatusPedido.ABERTO;
                this.idfPedidoCopiado = true;
                //Efetua a cópia do pedido
                if (Insert() > 0)
                {
                    //Efetua a cópia dos itens
                    comando = "INSERT INTO TMVSITE(CDPED, CDPROD, CDDRV, QTDVND) " +
                            "SELECT '" + EscapaSql(this.Codigo) + "' AS CDPED, CDPROD, CDDRV, QTPED " +
                            "FROM TMVOITNFS WHERE CDNF = '" + EscapaSql(nroNota) + "'";
                    if (Persistencia.Conexao.Connection.Execute(comando) >= 0)
                    {
                        // Runs only after both inserts succeed, just before true is returned.
                        CriaTabelaAuxiliarFilialProduto();
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public void CalculaFreteMultiplicador()
        {
            string SQL;

            SQL = " SELECT CDPROD, " +
                  "        CDDRV " +
                  " FROM TMVSITE " +
                  " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' ";

            Ldx_DbDataReader oReader;
            // Lists only product and derivation keys; each item is loaded in full through
            // MD_PedidoItemMD1 inside the loop.
            oReader = Persistencia.Conexao.Connection.SelectReader(SQL);

            MD_PedidoItemMD1 oPedidoItem;
            decimal vlrFrete;

            vlrFrete = 0;

            // The do-while reads the current row before calling Next, so this relies on a
            // non-empty reader already standing on its first row.
            if (!oReader.IsEmpty)
            {
                do
                {
                    oPedidoItem = new MD_PedidoItemMD1(this, oReader.FieldByName("CDPROD").AsString, oReader.FieldByName("CDDRV").AsString, false,
                                                        string.Empty);

                    // Reset first so that, when the freight modality does not calculate freight,
                    // each item is saved with zero freight.
                    oPedidoItem.VlrFreteItem = 0;

                    if (this.TipoFreteModalidade.IdfCalculaFrete)
                        oPedidoItem.VlrFreteItem = this.Cliente.RegiaoFrete.ValorFrete * oPedidoItem.Produto.VlrMultiplicadorFrete;

                    vlrFrete += oPedidoItem.VlrFreteItem;

                    // Each item is saved inside the loop, so an exception partway leaves earlier
                    // items updated and VlrFrete unset.
                    oPedidoItem.Update();

                } while (oReader.Next());
            }

            // Set even when the order has no items, in which case it becomes 0.
            this.VlrFrete = vlrFrete;

            oReader.Close();
            oReader.Dispose();
        }

        /// <summary>
        /// Função que retorna o HTML do Resumo para ser exibido na Aprovação do Pedido
        /// </summary>
        /// <returns></returns>
        public string GeraResumoHTMLPedidoAprovacao(string caminhoArquivoProdutoSemImagem)
        {
            // Kept in a field because the path is not passed on to the builders below.
            _caminhoArquivoProdutoSemImagem = caminhoArquivoProdutoSemImagem;
            StringBuilder builderResumo = new StringBuilder();
            // Starts at zero and is handed by reference through every WriteLineHTML call of the
            // summary.
            nint handle = 0;
            Rel_GeraResumoPedidoAprovacao(ref builderResumo, ref handle);
            return builderResumo.ToString();
        }

        private void Rel_GeraResumoPedidoAprovacao(ref StringBuilder builderResumo, ref nint handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> <HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");

            // Called after the opening tags and before the header, because the header reads the
            // widths and image flag set here.
            DefineMedidas(false);

            Rel_GeraCabecalhoResumoPedidoAprovacao(ref builderResumo, ref handle);
            Rel_GeraItensResumoPedidoAprovacao(ref builderResumo, ref handle);
            Rel_GeraRodapeResumoPedidoAprovacao(ref builderResumo, ref handle);

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
        }

        private void Rel_GeraCabecalhoResumoPedidoAprovacao(ref StringBuilder builderResumo, ref nint handle)
        {
            // Fields are read from this table without checking that a row exists.
            Ldx_DbDataTable oDataTable = MD_Equipe.SelecionaCabecalhoPedidosAprovarResumo(Codigo);


            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #def3fa; color: #000000; width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:30%;\">Pedido</td>");
            // The handheld platform gets shorter column labels.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:35%;\">" + (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "Data Pedido" : "Data do Pedido") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:35%;\">" + (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "Data Faturamento" : "Data de Faturamento") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%;\">" + oDataTable.FieldByName("CDPED").AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%;\">" + oDataTable.FieldByName("DTPED").AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:30%;\">" + oDataTable.FieldByName("DTFAT").AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");

            Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Cliente", oDataTable.FieldByName("DSRAZ").AsString);
            // The payment condition appears only when the profile's condition-selection place is
            // "0". Form and observation are skipped when their text is empty.
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0") Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Condição de Pagamento", oDataTable.FieldByName("DSCNPG").AsString);
            if (!oDataTable.FieldByName("DSFRM").AsString.Equals(""))
            {
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Forma de Pagamento", oDataTable.FieldByName("DSFRM").AsString);
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido) Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Tipo de Pedido", oDataTable.FieldByName("DSTPPD").AsString);
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeObsResumo && !oDataTable.FieldByName("DSOBSN").AsString.Equals(""))
            {
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Observação Nota/Entregas", oDataTable.FieldByName("DSOBSN").AsString);
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Duplica os apóstrofos de um valor usado em comando SQL
        /// </summary>
        private static string EscapaSql(string valor)
        {
            // Doubles every apostrophe so the value can sit inside a quoted SQL literal, and
            // returns null for null. Example: a'b becomes a''b.
            return valor == null ? null : valor.Replace("'", "''");
        }
    }
}
