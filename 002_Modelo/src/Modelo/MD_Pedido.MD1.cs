/*
 * Extends the order model with quote and order output, payment-term handling and cleanup of quote
 * items, all through SQL built as text and run on Persistencia.Conexao.Connection.
 * ModeloResumidoImpressao prints a 42-column quote receipt from the item summary and the order's
 * terms. GravaPrazos and AtualizaColunaPrecoPrazo keep the TMVSPRAZOS rows and the price column
 * tied to them. ValidaExecutaManutencaoOrcamento runs one transaction in a fixed order: drop
 * zero-price items, list and delete items that can no longer be sold, rebuild gifts, re-evaluate
 * items and recompute totals. GeraResumoHTML stores a fallback image path in a field and then
 * builds the HTML summary section by section in one StringBuilder.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        #region Metodos

        #region Modelos de Impressao

        /// <summary>
        /// Writes the receipt line by line and returns false at the first printer call that fails,
        /// leaving that call's error text in mensagemErro. The layout assumes 42 columns:
        /// separators are 42 dashes and each label plus padded value is sized to 42, for example 10
        /// + 32 for the header fields.
        /// </summary>
        public bool ModeloResumidoImpressao(ref MDN_EscPosPrinter Printer, ref String mensagemErro)
        {
            // DTITENS supplies the per-item description, derivation, quantity, unit price and line
            // total read in the item loop below.
            Ldx_DbDataTable DTITENS = SelecionaResumoImpressao();
            String linha = "";
            String temp;

            linha = "------------------------------------------";
            if (!Printer.EscreverNegrito(linha, ref mensagemErro)
                || !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }
            if (!Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            // The second argument of EscreverLinhaCentralizado is passed as true here; its meaning
            // is set by the printer class.
            if (!Printer.EscreverLinhaCentralizado("COMPROVANTE ORÇAMENTO", true, ref mensagemErro)
                    || !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            // The order code is padded to 32 but not cut, so a code longer than 32 characters
            // makes the line longer than 42.
            linha = "Pedido  : " + Codigo.ToString().PadRight(32);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            linha = "Data    : " + DataPedido.ToString("dd/MM/yyyy").PadRight(32);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            temp = Cliente.Codigo + " - " + Cliente.RazaoSocial;
            // PadRight then Substring(0, 32) pads short text and cuts long text to exactly 32
            // characters. For example, "123 - " plus a 40-character company name becomes its first
            // 32 characters.
            linha = "Cliente : " + temp.PadRight(32).Substring(0, 32);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            // The profile flag selects which client fields supply the city name and state: the
            // CidadePrincipal object or the plain DesCidadePrincipal and UfPrincipal fields.
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroCidades)
            {
                temp = Cliente.CidadePrincipal.Descricao + " " + Cliente.CidadePrincipal.UF;
            } 
            else
            {
                temp = Cliente.DesCidadePrincipal + " " + Cliente.UfPrincipal;
            }
            linha = "Cidade  : " + temp.PadRight(32);
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            linha = "------------------------------------------";
            if (!Printer.EscreverNegrito(linha, ref mensagemErro)
                || !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            linha = "QTDE      UNITÁRIO    SUBTOTAL";
            if (!Printer.EscreverNegrito(linha.PadRight(42), ref mensagemErro)
                || !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            linha = "------------------------------------------";
            if (!Printer.EscreverNegrito(linha, ref mensagemErro)
                || !Printer.QuebrarLinha(ref mensagemErro))
            {
                return false;
            }

            // The do/while reads the current row before calling Next, so it relies on a non-empty
            // table whose cursor starts at the first row.
            if (!DTITENS.IsEmpty)
            {
                do
                {
                    temp = DTITENS.FieldByName("DSRESU").AsString.Trim();
                    linha = "  " + temp.PadRight(40);
                    if (!Printer.EscreverLinha(linha, ref mensagemErro))
                    {
                        return false;
                    }

                    // The derivation line is printed only when derivations are enabled globally,
                    // indented 9 columns under the item description.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    {
                        temp = DTITENS.FieldByName("DSDRV").AsString;
                        linha = "         " + temp.PadRight(33);
                        if (!Printer.EscreverLinha(linha, ref mensagemErro))
                        {
                            return false;
                        }
                    }

                    // Quantity, unit price and subtotal are formatted with the global decimal
                    // count and padded to 10, 12 and 20 columns, matching the widths of the QTDE,
                    // UNITÁRIO and SUBTOTAL heading.
                    temp = DTITENS.FieldByName("QTDVND").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadRight(10);
                    temp += DTITENS.FieldByName("VLVEND").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadRight(12);
                    temp += DTITENS.FieldByName("VLTOT").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString.PadRight(20);
                    linha = temp;
                    if (!Printer.EscreverLinha(linha, ref mensagemErro))
                    {
                        return false;
                    }

                } while (DTITENS.Next());

            }

            // The formatted currency total is right-aligned in 34 columns after the 8-character
            // "Total ->" label, giving 42 columns.
            temp = new Ldx_Object(VlrFinal).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            temp = (temp.PadLeft(34)).ToString();
            linha = "Total ->" + temp;
            if (!Printer.EscreverLinha(linha, ref mensagemErro))
            {
                return false;
            }

            // Terms are read in ascending NUPRPC order. Each NUPRPC is a number of days added to
            // DataPedido to get its due date.
            Ldx_DbDataTable DTPRAZOS = SelecionaPrazos();
            temp = "";

            if (!DTPRAZOS.IsEmpty)
            {
                String prazos = "";
                String[] datasPrazo = new String[DTPRAZOS.RecordCount];
                // The division is reached only when the table is not empty, so RecordCount is not
                // zero here. For example, VlrFinal 100 over 3 terms gives an exact base of
                // 33.333….
                decimal vlrBasePorPrazo = VlrFinal / DTPRAZOS.RecordCount;
                decimal vlrBasePorPrazoArred = new Ldx_Object(vlrBasePorPrazo).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                // diferenca is the gap between the formatted base and the exact base, multiplied
                // by the number of terms. Only the last term adds it to its amount.
                decimal diferenca = (vlrBasePorPrazoArred - vlrBasePorPrazo) * DTPRAZOS.RecordCount;

                int cont = 0;
                do
                {
                    int prazo = DTPRAZOS.FieldByName("NUPRPC").AsInteger;
                    prazos = prazos + prazo.ToString() + " - ";

                    Ldx_Object valorPrazo = null;
                    DateTime dataPrazo = DataPedido.AddDays(prazo);
                    // cont counts rows from 0, so the condition is true only on the final row, the
                    // one with the largest term.
                    if (cont >= DTPRAZOS.RecordCount - 1) // ultima data
                    {
                        valorPrazo = new Ldx_Object(vlrBasePorPrazoArred + diferenca).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);
                        datasPrazo[cont] = dataPrazo.ToString("dd/MM/yyyy").PadRight(10) + " -->   " + valorPrazo.AsString.PadRight(25);
                    }
                    else
                    {
                        valorPrazo = new Ldx_Object(vlrBasePorPrazoArred).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);
                        datasPrazo[cont] = dataPrazo.ToString("dd/MM/yyyy").PadRight(10) + " -->   " + valorPrazo.AsString.PadRight(25);
                    }


                    cont++;

                } while (DTPRAZOS.Next());

                // Removes the trailing " - " left by the loop. For example, "30 - 60 - 90 - "
                // becomes "30 - 60 - 90". The loop ran at least once, so the string is never
                // shorter than 3 characters.
                prazos = prazos.Substring(0, prazos.Length - 3);
                // The first line has room for 33 characters after the 9-character "Prazo -> "
                // label. Any text beyond that is printed by the wrapping loop below.
                linha = "Prazo -> " + prazos.PadRight(33).Substring(0, 33);
                if (!Printer.EscreverLinha(linha, ref mensagemErro))
                {
                    return false;
                }

                // Leftover term text is printed in full 42-column chunks. For example, 80
                // characters give 33 on the first line, then 42, then the last 5 padded to 42.
                if (prazos.Length > 33)
                {
                    prazos = prazos.Substring(33);
                    do
                    {
                        linha = prazos.PadRight(42).Substring(0, 42);
                        if (!Printer.EscreverLinha(linha, ref mensagemErro))
                        {
                            return false;
                        }

                        prazos = prazos.Length > 42 ? prazos.Substring(42) : "";

                    } while (prazos.Length > 0);
                }

                linha = "Vencimentos Previstos";
                if (!Printer.EscreverLinha(linha, ref mensagemErro))
                {
                    return false;
                }

                // Due dates are printed after the term list in the order they were read, one
                // padded 42-column line each.
                foreach (String data in datasPrazo)
                {
                    linha = data.PadRight(42);
                    if (!Printer.EscreverLinha(linha, ref mensagemErro))
                    {
                        return false;
                    }
                }
            }

            if (DTPRAZOS != null)
                DTPRAZOS.Dispose();

            if (DTITENS != null)
            {
                DTITENS.Dispose();
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Doubles single quotes so the value can be placed inside a quoted SQL string literal.
        /// Convert.ToString returns an empty string for null, so a null value becomes ''.
        /// </summary>
        private static String SqlTexto(object valor)
        {
            return Convert.ToString(valor).Replace("'", "''");
        }

        /// <summary>
        /// Returns the order's term rows ordered by days. ModeloResumidoImpressao uses them for due
        /// dates and GravaPrazos' callers can use them as input.
        /// </summary>
        public Ldx_DbDataTable SelecionaPrazos()
        {
            String sql = " SELECT NUPRPC " +
                         " FROM TMVSPRAZOS " +
                         " WHERE CDPED = '" + SqlTexto(Codigo) + "' " +
                         " ORDER BY NUPRPC ";

            return Persistencia.Conexao.Connection.SelectTable(sql, "TMVSPRAZOS");
        }

        /// <summary>
        /// Any non-negative result from Execute counts as success, so deleting zero rows still
        /// returns true.
        /// </summary>
        public Boolean RemoveTodosPrazos()
        {
            return (Persistencia.Conexao.Connection.Execute("DELETE FROM TMVSPRAZOS WHERE CDPED = '" + SqlTexto(Codigo) + "' ") >= 0);
        }

        /// <summary>
        /// Replaces all stored terms of the order with the NUPRPC values of DTPRAZOS. Old rows are
        /// deleted first, then each row is inserted through MD_PrazosPedido. No transaction is
        /// opened here, so earlier deletes and inserts are not undone by this method when a later
        /// step fails.
        /// </summary>
        public Boolean GravaPrazos(Ldx_DbDataTable DTPRAZOS, ref String msgErro)
        {
            if (RemoveTodosPrazos())
            {
                if (DTPRAZOS.First())
                {
                    do
                    {
                        // The loop stops at the first insert that returns zero or less and names
                        // that term in msgErro.
                        MD_PrazosPedido prazo = new MD_PrazosPedido(Codigo, DTPRAZOS.FieldByName("NUPRPC").AsInteger);
                        if (prazo.Insert() <= 0)
                        {
                            msgErro = "Não foi possível inserir o prazo " + DTPRAZOS.FieldByName("NUPRPC").AsString + "!";
                            return false;
                        }
                    } while (DTPRAZOS.Next());

                    return true;
                }
                else
                {
                    // Reached when DTPRAZOS has no first row. The old terms have already been
                    // deleted at this point.
                    msgErro = "Não foi possível recuperar os prazos do inseridos!";
                }
            }
            else
            {
                msgErro = "Não foi possível excluir os prazos do pedido para atualização!";
            }

            return false;
        }

        /// <summary>
        /// Picks the price column from the average term in days. The average is SUM(NUPRPC) /
        /// COUNT(NUPRPC), truncated to an integer. The chosen CDCLPR is the one with the smallest
        /// NUPRMD that is greater than or equal to the average; if none exists, the one with the
        /// largest NUPRMD; if the table is empty, column 1.
        /// </summary>
        private void AtualizaColunaPrecoPrazo()
        {

            Int32 qtdPrazos = 0;
            decimal totalPrazos;

            totalPrazos = 0;

            String sql = " SELECT SUM(NUPRPC)   AS TOTAL, " +
                         "        COUNT(NUPRPC) AS QTD " +
                         "  FROM TMVSPRAZOS " +
                         "  WHERE CDPED = '" + SqlTexto(Codigo) + "' ";

            // Both aggregates come from one row. Without terms, COUNT is 0 and the average stays
            // 0.
            Ldx_DbDataReader DR = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!DR.IsEmpty)
            {
                qtdPrazos = DR.FieldByName("QTD").AsInteger;
                totalPrazos = DR.FieldByName("TOTAL").AsDecimal;
            }

            DR.Close();
            DR.Dispose();

            int mediaPrazo = 0;
            if (qtdPrazos > 0)
            {
                // For example, terms 30 and 45 give 75 / 2 = 37.5, truncated to 37.
                mediaPrazo = (int) (totalPrazos / qtdPrazos);
            }

            // With NUPRMD rows 30, 60 and 90, an average of 37 matches 60 and 90. The ascending
            // order makes the first row, 60, the one used.
            sql = " SELECT CDCLPR " +
                  " FROM TMVOPRZPRC " +
                  " WHERE NUPRMD >= " + mediaPrazo + " " +
                  " ORDER BY NUPRMD ASC ";

            DR = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!DR.IsEmpty)
            {
                NumColunaPrecos = DR.FieldByName("CDCLPR").AsInteger;
            }
            else
            {
                DR.Close();
                DR.Dispose();

                // Fallback when every NUPRMD is below the average: descending order makes the
                // first row the largest NUPRMD.
                sql = " SELECT CDCLPR " +
                      " FROM TMVOPRZPRC " +
                      " ORDER BY NUPRMD DESC ";

                DR = Persistencia.Conexao.Connection.SelectReader(sql);

                if (!DR.IsEmpty)
                {
                    NumColunaPrecos = DR.FieldByName("CDCLPR").AsInteger;
                }
                else
                {
                    NumColunaPrecos = 1;
                }
            }

            DR.Close();
            DR.Dispose();  
        }

        /// <summary>
        /// Cleans up a quote before it is edited. DT returns the items removed from the order, each
        /// with its reason in DSMOT. Every failing step rolls back and returns false. The only step
        /// without a failure check is SelecionaRemoveProdutosOrcamentoSeraoExcluidos.
        /// </summary>
        public bool ValidaExecutaManutencaoOrcamento(ref Ldx_DbDataTable DT, ref String msgErro)
        {
            // Any transaction already open is committed first, so that work is kept no matter what
            // happens to the new transaction.
            if (Persistencia.Conexao.Connection.InTransaction)
            {
                Persistencia.Conexao.Connection.Commit();
            }

            Persistencia.Conexao.Connection.StartInicaTransaction();

            // Gift rows (VLVEND = 0) are deleted before the sellability check. They are then left
            // out of the removal list and rebuilt from the remaining items by AtualizaBrindes.
            if (!RemoveBrindes())
            {
                Persistencia.Conexao.Connection.Rollback();
                msgErro = "Não foi possível remover os brindes do pedido!";
                return false;
            }

            // Must run before AtualizaBrindes, so gifts are generated only from items that stay in
            // the order.
            SelecionaRemoveProdutosOrcamentoSeraoExcluidos(ref DT);

            if (!AtualizaBrindes())
            {
                Persistencia.Conexao.Connection.Rollback();
                msgErro = "Não foi possível atualizar o(s) brinde(s) do pedido!";
                return false;
            }

            // AvaliaItens writes bonus data into DTBONUS. This method does not read DTBONUS
            // afterwards.
            Ldx_DbDataTable DTBONUS = new Ldx_DbDataTable(new DataTable());
            if (!AvaliaItens(ref msgErro, true, false, ref DTBONUS))
            {
                Persistencia.Conexao.Connection.Rollback();
                return false;
            }

            if (!AtualizaTotalizacoes())
            {
                Persistencia.Conexao.Connection.Rollback();
                msgErro = "Não foi possível atualizar as totalizações do pedido!";
                return false;
            }

            // Commits the removals, the rebuilt gifts and the new totals together.
            Persistencia.Conexao.Connection.Commit();
            return true;
        }

        /// <summary>
        /// Builds one query listing the order's items that fail a sellability rule. Each joined
        /// table becomes a '0'/'1' flag: IDFPRO (an active product exists), IDFLIV (a priced row in
        /// the price book), IDFEXC (an exception for the team), and, when their parameters are on,
        /// IDFFIL (branch) and IDDISP (seller availability). DSMOT and PROMATIVA start as
        /// placeholders that are filled in later.
        /// </summary>
        private void SelecionaRemoveProdutosOrcamentoSeraoExcluidos(ref Ldx_DbDataTable DT)
        {
            // The LIV join requires ITE.IDPROM = '0', so promotional items never get a price-book
            // match. Their IDFLIV is '0', and they always land in this list until
            // AtualizaProdutosOrcamentoSeraoExcluidos checks their promotion.
            String sql = " SELECT ITE.CDPROD AS CDPROD, " +
                "        ITE.CDDRV  AS CDDRV, " +
                "        ''         AS DSMOT, " +
                "        ITE.CDCNPG AS CDCNPG, " +
                "        ITE.IDPROM AS IDPROM, " +
                "        '0' AS PROMATIVA, " +
                ( MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ?
                "        (ITE.CDPROD || ' - ' || ITE.DSITEM || ' | ' || ITE.CDDRV || ' - ' || ITE.DSDRV) AS DSITEM, " 
                  :
                "        (ITE.CDPROD || ' - ' || ITE.DSITEM) AS DSITEM, " 
                ) + 
                "        (CASE WHEN PRO.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFPRO, " +
                "        (CASE WHEN LIV.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFLIV, " +
                "        (CASE WHEN EXC.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFEXC " +
                (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais ?
                "        ,(CASE WHEN FIL.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFFIL " 
                   :
                ""
                ) +
                (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos
                              && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                "        ,(CASE WHEN PVN.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDDISP " 
                   :
                ""
                ) +
                " FROM TMVSITE ITE " +
                "       LEFT JOIN TMVOPROD PRO " +
                "         ON (PRO.CDPROD = ITE.CDPROD AND " +
                "             PRO.CDDRV  = ITE.CDDRV  AND " +
                "             PRO.IDINTV <> '1' " +
                (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno ?
                "             AND PRO.DSTPMR <> 'CI' " 
                   :
                "" 
                ) +
                "            ) " +
                "       LEFT JOIN TMVOLIVRO LIV " +
                "         ON (LIV.CDPROD = ITE.CDPROD AND " +
                "             LIV.CDDRV  = ITE.CDDRV  AND " +
                "             ITE.IDPROM = '0' AND " +
                ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" ||
                    MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                    && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ?
                "            LIV.CDTAB = ITE.CDTAB AND "
                    :
                (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5" ?
                " LIV.CDTAB IN (SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = '" + SqlTexto(Cliente.Codigo) + "') AND "
                    :
                " LIV.CDTAB = '" + SqlTexto(CodTabelaPreco) + "' AND "      
                )
                ) +
                " LIV." + DesColunaPrecos + " > 0) " + 
                "       LEFT JOIN TMVOPROM PROM " +
                "         ON (PROM.CDPROD = ITE.CDPROD AND " +
                "             PROM.CDDRV  = ITE.CDDRV  AND " +
                "             PROM.CDCNPG = '" + SqlTexto(CondicaoPagamento.Codigo) + "') " +
                "       LEFT JOIN TMVOEXCPROD EXC " +
                "         ON (EXC.CDPROD = ITE.CDPROD AND " +
                "             EXC.CDDRV  = ITE.CDDRV  AND " +
                "             EXC.CDEQP  = '" + SqlTexto(Equipe.Codigo) + "') ";

            // The IDFFIL and IDDISP columns in the select list depend on the same parameter tests
            // as these joins. The two pieces must stay in step, or the query references a missing
            // alias.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                sql += " LEFT JOIN TMVOFILIPROD FIL " +
                       "    ON (FIL.CDPROD = PRO.CDPROD AND " +
                       "        FIL.CDDRV  = PRO.CDDRV  AND " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos
                                && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                       "       FIL.CDEQP  = '" + SqlTexto(Equipe.Codigo) + "' AND "
                          :
                       ""
                       ) +
                       "       FIL.CDFILI = '" + SqlTexto(Filial.Codigo) + "') ";
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos
                                     && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                sql += " LEFT JOIN TMVOPRODVEND PVN " +
                       "     ON (PVN.CDPROD = PRO.CDPROD AND " +
                       "         PVN.CDDRV  = PRO.CDDRV  AND " +
                       "         PVN.CDEQP  = '" + SqlTexto(Equipe.Codigo) + "') ";
            }

            // An item is listed when any flag shows a problem. The OR terms for IDFFIL and IDDISP
            // are added under the same conditions as their columns.
            sql += " WHERE ITE.CDPED = '" + SqlTexto(Codigo) + "' " +
                   "    AND (IDFPRO = '0' " +
                   "     OR  IDFLIV = '0' " +
                   "     OR  IDFEXC = '1' ";
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                sql += " OR IDFFIL = '0' ";
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos
                                     && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                sql += " OR IDDISP = '0' ";
            }
            sql += " ) ";

            // Verifica o filtro de produto/pasta
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                // When the folder filter is active, an item is listed only if its product belongs
                // to a folder of the team. An item without a product row has null PRO columns and
                // fails this EXISTS.
                sql += "  AND EXISTS ( SELECT 1 " +
                        "                FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                        "                WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND " +
                        "                      PRO.CDPROD = PRODPASTA.CDPROD AND " +
                        "                      PRO.CDDRV = PRODPASTA.CDDRV AND " +
                        "                      EQPPASTA.CDEQP = '" + SqlTexto(Equipe.Codigo) + "') ";
            }

            // Items whose product or supplier is excluded for the client are left out of this
            // list, so this step does not remove them.
            sql += "  AND NOT EXISTS ( SELECT 1 " +
                   "                    FROM TMVOEXCCLIPROD EXCCLIPROD " +
                   "                    WHERE PRO.CDPROD = EXCCLIPROD.CDPROD AND " +
                   "                          PRO.CDDRV = EXCCLIPROD.CDDRV AND " +
                   "                          EXCCLIPROD.CDCL  = '" + SqlTexto(Cliente.Codigo) + "') ";

            sql += "  AND NOT EXISTS ( SELECT 1 " +
                   "                    FROM TMVOEXCCLIFORN EXCCLIFORN " +
                   "                    WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND " +
                   "                          EXCCLIFORN.CDCL  = '" + SqlTexto(Cliente.Codigo) + "') ";

            sql += " ORDER BY DSITEM ";

            // DT is replaced with the query result. It is the list the caller receives, even when
            // it is empty.
            DT = Persistencia.Conexao.Connection.SelectTable(sql, "TMVSITE");

            // The later steps start with First() followed by a do/while, so they are only called
            // when there is at least one row.
            if (DT.RecordCount > 0)
            {
                AtualizaProdutosOrcamentoSeraoExcluidos(ref DT);
            }

        }

        /// <summary>
        /// Marks promotional items whose promotion still gives a price, fills DSMOT for every row,
        /// drops those active promotions from DT and deletes the remaining items from the order.
        /// The promotional items dropped from DT therefore stay in the order.
        /// </summary>
        private void AtualizaProdutosOrcamentoSeraoExcluidos(ref Ldx_DbDataTable DT)
        {
            DT.First();

            do
            {
                // With IdfLocalSelCondPgto "1" the item's own payment condition is used; otherwise
                // "0" is passed.
                MD_PedidoItemMD1 ped = new MD_PedidoItemMD1(this, DT.FieldByName("CDPROD").AsString, DT.FieldByName("CDDRV").AsString, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? DT.FieldByName("CDCNPG").AsString : "0"));

                // BuscaPrecoPromocao is called only for promotional items when promotions are not
                // disabled ("0"), because && stops evaluating at the first false test.
                if (DT.FieldByName("IDPROM").AsString == "1"
                    && MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0"
                        && ped.BuscaPrecoPromocao())
                {
                    DT.Edit();
                    DT.FieldByName("PROMATIVA").AsString = "1";
                    DT.Post();
                }

                AtualizaMotivos(ref DT);

            } while (DT.Next());

            // Locate is repeated after each Delete until no active promotional row is left.
            while (DT.Locate(" IDPROM = '1' AND " +
                             " PROMATIVA = '1' "))
            {
                DT.Delete();
            }

            // Removing active promotions can empty DT. RemoveProdutosOrcamentoSeraoExcluidos
            // relies on a first row, so it is skipped in that case.
            if (DT.RecordCount > 0)
            {
                RemoveProdutosOrcamentoSeraoExcluidos(ref DT);
            }
        }

        /// <summary>
        /// Fills DSMOT with only the first failing rule, checked in a fixed order: product, price,
        /// exception, branch, seller. For example, an item with no price that is also in exception
        /// gets the price reason.
        /// </summary>
        private void AtualizaMotivos(ref Ldx_DbDataTable DT)
        {
            DT.Edit();
            if (DT.FieldByName("IDFPRO").AsString == "0")
            {
                DT.FieldByName("DSMOT").AsString = "Produto não cadastrado/inativo/bloqueado";
            }
            else if (DT.FieldByName("IDFLIV").AsString == "0")
            {
                DT.FieldByName("DSMOT").AsString = "Produto não possui preço";
            }
            else if (DT.FieldByName("IDFEXC").AsString == "1")
            {
                DT.FieldByName("DSMOT").AsString = "Produto em exceção para o vendedor";
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais
                     && DT.FieldByName("IDFFIL").AsString == "0")
            {
                // IDFFIL is read only when branches are used, because only then does the query
                // select that column.
                DT.FieldByName("DSMOT").AsString = "Produto indisponível para a filial";
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos
                                     && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor
                                     && DT.FieldByName("IDDISP").AsString == "0")
            {
                // IDDISP exists only under the same two conditions that added it to the query, so
                // the same tests guard this read.
                DT.FieldByName("DSMOT").AsString = "Produto indisponível para o vendedor";
            }
            else
            {
                // Fallback for a row listed by the query while no rule here matches.
                DT.FieldByName("DSMOT").AsString = "<INDEFINIDO>";
            }

            DT.Post();
        }

        /// <summary>
        /// Deletes each listed item from the order by order, product and derivation. Execute
        /// results are not checked, so every row is attempted.
        /// </summary>
        private void RemoveProdutosOrcamentoSeraoExcluidos(ref Ldx_DbDataTable DT)
        {
            DT.First();

            do
            {
                Persistencia.Conexao.Connection.Execute(" DELETE FROM TMVSITE " +
                                             " WHERE CDPED  = '" + SqlTexto(Codigo) + "' " +
                                             "   AND CDPROD = '" + SqlTexto(DT.FieldByName("CDPROD").AsString) + "' " +
                                             "   AND CDDRV  = '" + SqlTexto(DT.FieldByName("CDDRV").AsString) + "' ");
            } while (DT.Next());
        }

        /// <summary>
        /// Treats every item with a zero unit price as a gift. Deleting none still returns true.
        /// </summary>
        public Boolean RemoveBrindes()
        {
            String sql = " DELETE FROM TMVSITE " +
                         " WHERE CDPED = '" + SqlTexto(Codigo) + "' " +
                         "   AND VLVEND = 0 ";

            return Persistencia.Conexao.Connection.Execute(sql) >= 0;
        }

        /// <summary>
        /// Adds gift items for sold products that meet their gift rule. Nothing is done, and true
        /// is returned, unless the user's profile can view the gifts module. It returns false only
        /// when inserting a gift fails, after logging the order and product.
        /// </summary>
        public Boolean AtualizaBrindes()
        {

            MDN_Direitos direito = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.BRINDES));
            if (direito.View)
            {
                Ldx_DbDataTable DT = SelecionaProdutos("", EN_TipoSelecaoProduto.VENDIDOS, true, false, EN_EstadoAplicacao.NONE);

                if (DT.RecordCount > 0)
                {
                    DT.First();
                    do
                    {
                        MD_Brinde brinde = new MD_Brinde(new MD_Produto(DT.FieldByName("CDPROD").AsString, DT.FieldByName("CDDRV").AsString));

                        // An empty MD_Brinde means the sold product has no gift rule and is
                        // skipped.
                        if (!brinde.IsEmpty)
                        {
                            MD_PedidoItemMD1 pedItemBrinde = new MD_PedidoItemMD1(this, brinde.ProdutoBrinde.Codigo, brinde.ProdutoBrinde.CodDerivacao, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? DT.FieldByName("CDCNPG").AsString : "0"));
                            pedItemBrinde.CodTabelaPreco = DT.FieldByName("CDTAB").AsString;
                            // A gift product already present in the order is not added again.
                            if (pedItemBrinde.IsEmpty)
                            {
                                MD_PedidoItemMD1 pedItem = new MD_PedidoItemMD1(this, DT.FieldByName("CDPROD").AsString, DT.FieldByName("CDDRV").AsString, false, (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1" ? DT.FieldByName("CDCNPG").AsString : "0"));
                                pedItemBrinde.CodTabelaPreco = DT.FieldByName("CDTAB").AsString;

                                decimal qtdeMinimaBrinde = brinde.QtdeMinima;

                                // The rule's minimum quantity is converted to the unit of the sold
                                // item. With flag "0" it is divided by the factor, where a factor
                                // of zero or less counts as 1; otherwise it is multiplied. For
                                // example, a minimum of 12 with factor 6 and flag "0" becomes 2.
                                if (!pedItem.UnidadeAlternativa.IsEmpty)
                                {
                                    if (pedItem.UnidadeAlternativa.IdfFatorConversao == "0")
                                    {
                                        qtdeMinimaBrinde = (qtdeMinimaBrinde / (pedItem.UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : pedItem.UnidadeAlternativa.VlrFatorConversao));
                                    } 
                                    else
                                    {
                                        qtdeMinimaBrinde = (qtdeMinimaBrinde * pedItem.UnidadeAlternativa.VlrFatorConversao);
                                    }
                                }

                                if (pedItem.QtdVenda >= qtdeMinimaBrinde)
                                {
                                    if (brinde.QtdeMinima > 0 && brinde.IdfAceitaMultiplo)
                                    {
                                        // Gives one gift batch per whole multiple of the converted
                                        // minimum. For example, 5 sold with a minimum of 2 and a
                                        // batch of 3 gives Truncate(2.5) × 3 = 6.
                                        pedItemBrinde.QtdVenda = Decimal.Truncate(pedItem.QtdVenda / qtdeMinimaBrinde) * brinde.QtdeBrinde;
                                    }
                                    else
                                    {
                                        pedItemBrinde.QtdVenda = brinde.QtdeBrinde;
                                    }

                                    pedItemBrinde.CodProdGerouBrinde = pedItem.Produto.Codigo;
                                    pedItemBrinde.CodDerivGerouBrinde = pedItem.Produto.CodDerivacao;
                                    // Records which product generated the gift before
                                    // AtualizaComoBrinde and Insert run.
                                    pedItemBrinde.AtualizaComoBrinde();

                                    if (pedItemBrinde.Insert() <= 0)
                                    {
                                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.INCLUIR, "ERRO BRINDE [PEDIDO: " + Codigo + " PRODUTO: " + pedItem.Produto.Codigo + "]");
                                        return false;
                                    }
                                }

                            }
                        }

                    } while (DT.Next());
                }

                DT.Dispose();
            }

            return true;
        }

        #region Metodos Gerar Documentos HTML

        /// <summary>
        /// Metodo que assume como retorno uma string html do resumo de pedido
        /// </summary>
        /// <param name="caminhoArquivoProdutoSemImagem"> Caminho da imagem que será exibida quando não há imagem para o produto</param>
        /// <returns>String em HTML e o Resumo de pedido</returns>
        public string GeraResumoHTML(string caminhoArquivoProdutoSemImagem)
        {
            // The stored path is the fallback Resumo_ObtemCaminhoImagem returns when no product
            // image is found.
            this._caminhoArquivoProdutoSemImagem = caminhoArquivoProdutoSemImagem;
            StringBuilder builderResumo = new StringBuilder();
            // handle starts at 0 and is passed by reference through every WriteLineHTML call of
            // the summary.
            nint handle = 0;
            Rel_GeraResumo(ref builderResumo, ref handle);
            return builderResumo.ToString();
        }

        private void Rel_GeraResumo(ref StringBuilder builderResumo, ref nint handle)
        {
            //inicio do HTML
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> <HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");

            // DefineMedidas runs before any section is written, and the sections follow in
            // document order: header, items, footer, then the optional group summary.
            DefineMedidas(true);
            Rel_GeraCabecalhoResumo(ref builderResumo, ref handle);
            Rel_GeraItensResumo(ref builderResumo, ref handle);
            Rel_GeraRodapeResumo(ref builderResumo, ref handle);
            if (MDN_GlobalVars.ParametrosPerfil.IdfMontaRelatorioGrupoProduto)
            {
                Rel_GeraSumarioGrupoProduto(ref builderResumo, ref handle);
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
        }

        private void Rel_GeraCabecalhoResumo(ref StringBuilder builderResumo, ref nint handle)
        {
            // The table width takes larguraComImagem when exibeColunaImagem is true, and largura
            // otherwise.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #def3fa; color: #000000; width:" + (exibeColunaImagem ? larguraComImagem : largura) + "; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:30%;\">Pedido</td>");
            //cria a parte responsavel pela data do pedido
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:35%;\">" + (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "Data Pedido" : "Data do Pedido") + "</td>");
            //cria a parte responsavel pela data de faturamento
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:35%;\">" + (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "Data Faturamento" : "Data de Faturamento") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            //Responsavel por renderizar o codigo do Pedido
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%;\">" + Codigo + "</td>");
            //Responsavel por renderizar a data do pedido
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:35%;\">" + DataPedido.ToString("dd/MM/yyyy") + "</td>");
            //Responsavel por renderizar a data de faturamento
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:30%;\">" + DataFaturamento.ToString("dd/MM/yyyy") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            //Responsavel por criar a parte de cliente
            Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Cliente", Cliente.RazaoSocial);
            //Local da seleção das condição de pagamento
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0")  // uma condição para todo o pedido
            {
                // The condition is shown in the header only when one condition covers the whole
                // order ("0"). With per-item conditions it is not shown here.
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Condição de Pagamento", CondicaoPagamento.Descricao);
            }
            // The payment method row is left out when the payment condition suppresses it.
            if (!CondicaoPagamento.IdfSuprimeFormaPag)
            {
                //Responsavel por criar a parte de forma de pagamento
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Forma de Pagamento", FormaPagamento.Descricao);
            }
            // With combo rules on, the header always shows a combo row, with "-" when the order
            // has none.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1")
            {
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Combo do Pedido", (this.ComboPromocional.IsEmpty ? "-" : this.ComboPromocional.Codigo + " - " + this.ComboPromocional.Descricao));
            }
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoOrcamento)
            {
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Pedido de Orçamento", this.IdfOrcamento ? "Sim" : "Não");
            }
            // Adds the CMV percentage rows inside this same header table.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCMV)
            {
                Rel_MontaCMVPedido(ref builderResumo, ref handle);
            }
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
            {
                //Responsavel por criar a parte de Tipo de Pedido
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Tipo de Pedido", TipoPedido.Descricao);
            }

            // Observations are shown only when the profile enables them and the text is not empty.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeObsResumo && !ObsNotaFiscal.Equals(""))
            {
                //Responsavel por apresentar o texto com as observações
                Rel_MontaDescricaoCabecalho(ref builderResumo, ref handle, "Observação Nota/Entregas", ObsNotaFiscal);
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }

        /// <summary>
        /// Writes a bold title row followed by a full-width value row. The text is added to the
        /// HTML exactly as given.
        /// </summary>
        private void Rel_MontaDescricaoCabecalho(ref StringBuilder builderResumo, ref nint handle, String titulo, String descricao)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">" + titulo + "</td></tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"width:100%;\">" + descricao + "</td></tr>");
        }

        /// <summary>
        /// Accumulates cost per item. Each item's net price first has the order discount spread
        /// proportionally, using VlrDescontoPePedido / VlrPedido. The result is shown as a
        /// percentage of VlrFinal with 4 decimals. The do/while runs only when the selection has a
        /// first row, and a zero VlrPedido or VlrFinal gives a zero ratio.
        /// </summary>
        private void Rel_MontaCMVPedido(ref StringBuilder builderResumo, ref nint handle)
        {
            Ldx_DbDataTable DT_RESUMO = SelecionaProdutos("", EN_TipoSelecaoProduto.VENDIDOS, true, false, EN_EstadoAplicacao.NONE);

            decimal VlrProduto;
            decimal VlrCMV;
            decimal VlrPercCMV;

            VlrProduto = 0;
            VlrCMV = 0;
            VlrPercCMV = 0;

            if (DT_RESUMO.First())
            do
            {
                decimal VlrPedProd = DT_RESUMO.FieldByName("VLVEND").AsDecimal;
                decimal QtdPedProd = DT_RESUMO.FieldByName("QTDVND").AsDecimal;
                decimal VlrProdCust = DT_RESUMO.FieldByName("VLPRCU").AsDecimal;
                decimal PercReduc = DT_RESUMO.FieldByName("PCREDU").AsDecimal;
                decimal VlrPercTrib = DT_RESUMO.FieldByName("PCTRIB").AsDecimal;

                // The multiplications apply only to the discounted price, then VLPRCU is added and
                // the sum is multiplied by the quantity. For example, order 1000 with discount 100
                // gives a ratio of 0.1. VLVEND 50 becomes 45, then 45 × 80 / 100 × 0.18 = 6.48
                // with PCREDU 20 and PCTRIB 18. Adding VLPRCU 30 gives 36.48, and quantity 2 gives
                // 72.96.
                VlrProduto = (VlrProdCust + (VlrPedProd - (VlrPedProd * (this.VlrPedido != 0 ? this.VlrDescontoPePedido / this.VlrPedido : 0))) *
                                          (100 - PercReduc) / 100 * (VlrPercTrib / 100)) * QtdPedProd;
                
                VlrCMV += VlrProduto;
            } while (DT_RESUMO.Next());

            // Continuing the example, 72.96 over VlrFinal 900 gives 8.1066…%.
            VlrPercCMV = this.VlrFinal != 0 ? (VlrCMV / this.VlrFinal) * 100 : 0;
            DT_RESUMO.Dispose();

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">CMV (Custo da Mercadoria Vendida)</td></tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td>" + new Ldx_Object(VlrPercCMV).DecimalFormatMilhar(4).AsString + "</td></tr>");
        }

        /// <summary>
        /// Builds the image mask from product, SKU and, when derivations are used, the derivation.
        /// The mask type is cast from 2 on Windows and 1 on other platforms. The first image
        /// directory found is returned, or the fallback path stored by GeraResumoHTML when none is
        /// found.
        /// </summary>
        private string Resumo_ObtemCaminhoImagem(string codProduto, string codDerivacao, string codSKU)
        {
            string caminhoImgDefinido = "";

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                caminhoImgDefinido = MD_GlobalVars.ObtemMascaraImagem(codProduto, codDerivacao, (MD_GlobalVars.EN_TipoMascaraImagem)(MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WINDOWS ? 2 : 1), codSKU);
            }
            else
            {
                caminhoImgDefinido = MD_GlobalVars.ObtemMascaraImagem(codProduto, (MD_GlobalVars.EN_TipoMascaraImagem)(MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WINDOWS ? 2 : 1), codSKU);
            }
            String urlGrd = MDN_GlobalVars.RecuperaDiretorioPrimeiraImagem(caminhoImgDefinido);
            // An empty result means no image was found for the mask.
            if (urlGrd.Length > 0)
            {
                return urlGrd;
            }

            return _caminhoArquivoProdutoSemImagem;
        }

        #endregion
        #endregion
    }
}
