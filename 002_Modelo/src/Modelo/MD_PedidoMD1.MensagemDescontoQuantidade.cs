/*
 * Builds the quantity-discount summary for an order. For each item, it looks up active rules in
 * TMVODESCQUANT at three levels: the product itself, its group limited to the product's
 * AgrupMinimo, and the whole group with QTAGRM zero. Per level it picks the range that holds the
 * item's quantity, or else the nearest range. Each pick becomes a text line in one of six lists,
 * split by level and by whether the quantity already falls inside a range. The same pass appends
 * an OR-joined SQL condition to the caller's itensFiltro for each level that had rules. The
 * message lists reached discounts first, then ranges still to reach, and is empty when no rule
 * applies.
 */
using System;
using System.Landix;
using System.Collections.Generic;
using Conexao = Persistencia.Conexao;

namespace Modelo
{
    public partial class MD_PedidoMD1 : MD_Pedido
    {
        /// <summary>
        /// Returns the summary text and, through itensFiltro, a condition on PRO.CDPROD, PRO.CDGRPR
        /// and PRO.QTAGRM for each item that had rules. Clauses are appended to whatever the caller
        /// passed in. Returns an empty string when the order has no joined items or no item has an
        /// active rule at any level.
        /// </summary>
        public string MensagemResumoDescontoQuantidade(ref string itensFiltro)
        {
            string resumoMens = "";
            // M lists hold ranges the quantity already reaches and A lists hold the nearest ranges
            // not yet reached, one pair per level (product, subgroup, group). The Contains checks
            // before each Add keep an identical line from appearing twice when several items share
            // a product or group.
            List<string> MProdutos      = new List<string>();
            List<string> AProdutos      = new List<string>();
            List<string> MSubGrupos     = new List<string>();
            List<string> ASubGrupos     = new List<string>();
            List<string> MGrupos        = new List<string>();
            List<string> AGrupos        = new List<string>();

            // Selection state is reused for every level of every item. Each level reseeds it from
            // its first rule row before looping, so only permitido could carry over, and it is
            // reset before each level.
            decimal descontoSelecionado = 0;
            decimal faixaIni            = 0;
            decimal faixaFini           = 0;
            decimal qtde                = 0;
            bool    permitido           = false;

            #region Produto

            // Items of the order identified by Codigo. The INNER JOIN drops items whose product
            // and derivation have no TMVOPROD row.
            string listaPedidos = " SELECT ITE.* " +
                                 " FROM TMVSITE ITE " +
                                 "      INNER JOIN TMVOPROD PRO ON (ITE.CDPROD = PRO.CDPROD " +
                                 "                                  AND ITE.CDDRV = PRO.CDDRV) " +
                                 " WHERE ITE.CDPED = '" + EscaparSql(Codigo) + "'";

            Ldx_DbDataTable ldxTPedidos = Persistencia.Conexao.Connection.SelectTable(listaPedidos);
            // The do-while reads the current row before testing Next, so it needs at least one
            // row. With none, the lists stay empty and an empty message is returned.
            if (ldxTPedidos.RecordCount > 0)
            {
                ldxTPedidos.First();

                do
                {
                    string cdPed = ldxTPedidos.FieldByName("CDPED").AsString;
                    string cdProd = ldxTPedidos.FieldByName("CDPROD").AsString;
                    string cdDrv = ldxTPedidos.FieldByName("CDDRV").AsString;
                    string cdCnpg = ldxTPedidos.FieldByName("CDCNPG").AsString;

                    // Reset per item, so a range reached at the previous item's group level cannot
                    // mark this item's product level as reached.
                    permitido = false;

                    // The item model is built on a freshly loaded order (cdPed with "TMVSCAB")
                    // rather than on this instance. Its Produto, Pedido.Cliente and quantity
                    // methods feed all three lookups below.
                    MD_PedidoItemMD1 pedItem = new MD_PedidoItemMD1(new MD_PedidoMD1(cdPed, "TMVSCAB"), cdProd, cdDrv, false, cdCnpg);

                    // Product-level rules need the exact product and derivation, a region and
                    // Praca that match the customer's or are blank/NULL, today within
                    // DTININ..DTFIM, and TPDESC A, F or O. Ascending PCDESC matters to the loop:
                    // later matches overwrite earlier ones, so among overlapping ranges the
                    // highest discount wins.
                    string sql = " SELECT PCDESC, " +
                                "        TPDESC, " +
                                "        NRININ, " +
                                "        NRFIIN" +
                                "   FROM TMVODESCQUANT " +
                                " WHERE CDPROD  = '" + EscaparSql(pedItem.Produto.Codigo) + "' " +
                                "   AND CDDRV   = '" + EscaparSql(pedItem.Produto.CodDerivacao) + "' " +
                                "   AND (CDREG  = '" + EscaparSql(pedItem.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
                                "   AND (CDPRAC = '" + EscaparSql(pedItem.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
                                "   AND DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                                "   AND DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                                "   AND TPDESC IN ('A', 'F', 'O') " +
                                " ORDER BY PCDESC, NRININ, NRFIIN DESC ";


                    Ldx_DbDataTable query2 = Persistencia.Conexao.Connection.SelectTable(sql);

                    if (!query2.IsEmpty)
                    {
                        // Seeding from the first row gives the nearest-range comparison a
                        // baseline. If nothing matches and no row is nearer, the first row is what
                        // gets reported.
                        descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                        faixaIni = query2.FieldByName("NRININ").AsDecimal;
                        faixaFini = query2.FieldByName("NRFIIN").AsDecimal;

                        // Quantity in the default unit for this single item, compared against the
                        // inclusive NRININ..NRFIIN bounds.
                        qtde = pedItem.QtdeVendidaUnidadePadrao();

                        // Added only when the product has rules. The same clause can be appended
                        // more than once if the order repeats a product code.
                        itensFiltro += " (PRO.CDPROD = '" + EscaparSql(pedItem.Produto.Codigo) + "') OR ";

                        query2.First();

                        do
                        {
                            // Worked example with rows 5% for 10–19 and 10% for 20–49. A qtde of
                            // 15 matches the first row and sets permitido. The second row is
                            // skipped because permitido blocks the fallback branch, so MProdutos
                            // gets 5%.
                            if ((query2.FieldByName("NRININ").AsDecimal <= qtde) &&
                                (query2.FieldByName("NRFIIN").AsDecimal >= qtde))
                            {
                                descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                faixaFini = query2.FieldByName("NRFIIN").AsDecimal;

                                permitido = true;
                            }
                            else
                            { 
                                // Nearest-range fallback, used only while no range has matched. It
                                // compares the distance from qtde to this row's start with the
                                // distance to the current selection's end. With the same rows and
                                // qtde 8, row one stays (|8-10| = 2 < |8-19| = 11) and row two
                                // loses (12 is not < 11), so AProdutos shows 5% de 10 a 19. The
                                // strict < keeps the earlier row on ties.
                                if (!permitido && 
                                    Math.Abs(qtde - query2.FieldByName("NRININ").AsDecimal) < Math.Abs(qtde - faixaFini))
                                {
                                    descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                    faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                    faixaFini = query2.FieldByName("NRFIIN").AsDecimal;
                                }
                            }
                        }
                        while (query2.Next());

                        // The global decimal-places setting applies only to display; the
                        // comparisons above used the raw decimal values.
                        string desconto = new Ldx_Object(descontoSelecionado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoInf = new Ldx_Object(faixaIni).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoFim = new Ldx_Object(faixaFini).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

                        // Reached ranges show just the percentage. The other case also shows the
                        // bounds and unit, so the user sees which quantity to aim for.
                        if (permitido)
                        {
                            string desc = "\"" + pedItem.Produto.Codigo + " - " + pedItem.Produto.Descricao + "\": " +
                                          "\n    " + desconto + "%";

                            if (!MProdutos.Contains(desc)) {
                                MProdutos.Add(desc);
                            }
                        }
                        else
                        {
                            string desc = "\"" + pedItem.Produto.Codigo + " - " + pedItem.Produto.Descricao + "\": " +
                                      "\n    " + desconto + "% de " + faixaLoInf + " a " + faixaLoFim + " " +
                                      pedItem.Produto.DesUnidade;

                            if (!AProdutos.Contains(desc))
                                AProdutos.Add(desc);
                        }
                    }
                    #endregion

                    #region Sub Grupo

                      // Subgroup-level rules are the rows with CDPROD and CDDRV '0' for the
                      // product's group whose QTAGRM equals its AgrupMinimo, which passes through
                      // Coma2Point before being quoted. The other filters and the ordering match
                      // the product query.
                      sql = " SELECT PCDESC, " +
                                 "        TPDESC, " +
                                 "        NRININ, " +
                                 "        NRFIIN" +
                                 "   FROM TMVODESCQUANT " +
                                 " WHERE CDPROD  = '0' " +
                                 "   AND CDDRV   = '0' " +
                                 "   AND CDGRPR   = '" + EscaparSql(pedItem.Produto.Grupo.Codigo) + "' " +
                                 "   AND QTAGRM   = '" + new Ldx_Object(pedItem.Produto.AgrupMinimo).Coma2Point().AsString + "' " +
                                 "   AND (CDREG  = '" + EscaparSql(pedItem.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
                                 "   AND (CDPRAC = '" + EscaparSql(pedItem.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
                                 "   AND DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                                 "   AND DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                                 "   AND TPDESC IN ('A', 'F', 'O') " +
                                 " ORDER BY PCDESC, NRININ, NRFIIN DESC ";

                      // query2 is reused for each level; this call replaces the product-level
                      // result.
                      query2 = Persistencia.Conexao.Connection.SelectTable(sql);

                    if (!query2.IsEmpty)
                    {
                        descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                        faixaIni = query2.FieldByName("NRININ").AsDecimal;
                        faixaFini = query2.FieldByName("NRFIIN").AsDecimal;

                        // Quantity comes from SomaQuantidadeSubgrupo instead of the item's own
                        // quantity. The selection loop below is the same as at the product level.
                        qtde = pedItem.SomaQuantidadeSubgrupo();

                        // Here QTAGRM is compared unquoted, unlike in the rule query, using the
                        // same Coma2Point text.
                        itensFiltro += " (PRO.CDGRPR = '" + EscaparSql(pedItem.Produto.Grupo.Codigo) + "' AND PRO.QTAGRM = " + new Ldx_Object(pedItem.Produto.AgrupMinimo).Coma2Point().AsString + ") OR ";

                        // This reset is needed because permitido still holds the product level's
                        // outcome.
                        permitido = false;

                        query2.First();

                        do
                        {
                            if ((query2.FieldByName("NRININ").AsDecimal <= qtde) &&
                                (query2.FieldByName("NRFIIN").AsDecimal >= qtde))
                            {
                                descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                faixaFini = query2.FieldByName("NRFIIN").AsDecimal;
                                permitido = true;
                            }
                            else
                            {
                                if (!permitido &&
                                    Math.Abs(qtde - query2.FieldByName("NRININ").AsDecimal) < Math.Abs(qtde - faixaFini))
                                {
                                    descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                    faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                    faixaFini = query2.FieldByName("NRFIIN").AsDecimal;
                                }
                            }
                        }
                        while (query2.Next());

                        string desconto = new Ldx_Object(descontoSelecionado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoInf = new Ldx_Object(faixaIni).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoFim = new Ldx_Object(faixaFini).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

                        if (permitido)
                        {
                            // Lines name the group description together with AgrupMinimo and unit,
                            // so different minimum groupings of one group stay on separate lines.
                            string desc = "\"" + pedItem.Produto.Grupo.Descricao + " - " + pedItem.Produto.AgrupMinimo.ToString() +
                                         " " + pedItem.Produto.DesUnidade + "\": " +
                                         "\n    " + desconto + "%";

                            if (!MSubGrupos.Contains(desc))
                                MSubGrupos.Add(desc);
                        }
                        else
                        {
                            string desc = "\"" + pedItem.Produto.Grupo.Descricao + " - " + pedItem.Produto.AgrupMinimo.ToString() +
                                          " " + pedItem.Produto.DesUnidade + "\": " +
                                          "\n    " + desconto + "% de " + faixaLoInf + " a " + faixaLoFim + " " +
                                          pedItem.Produto.DesUnidade;

                            if (!ASubGrupos.Contains(desc))
                                ASubGrupos.Add(desc);
                        }
                    }
                    #endregion

                    #region Grupo

                    // Whole-group rules are the '0' product rows with QTAGRM 0. The subgroup query
                    // returns these same rows only when AgrupMinimo is itself zero.
                    sql = " SELECT PCDESC, " +
                         "        TPDESC, " +
                         "        NRININ, " +
                         "        NRFIIN" +
                         "   FROM TMVODESCQUANT " +
                         " WHERE CDPROD  = '0' " +
                         "   AND CDDRV   = '0' " +
                         "   AND CDGRPR   = '" + EscaparSql(pedItem.Produto.Grupo.Codigo) + "' " +
                         "   AND QTAGRM   = 0 " +
                         "   AND (CDREG  = '" + EscaparSql(pedItem.Pedido.Cliente.CodRegiao) + "' OR CDREG  = '' OR CDREG  IS NULL) " +
                         "   AND (CDPRAC = '" + EscaparSql(pedItem.Pedido.Cliente.Praca.Codigo) + "' OR CDPRAC = '' OR CDPRAC IS NULL) " +
                         "   AND DTININ <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                         "   AND DTFIM  >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) +
                         "   AND TPDESC IN ('A', 'F', 'O') " +
                         " ORDER BY PCDESC, NRININ, NRFIIN DESC ";

                    query2 = Persistencia.Conexao.Connection.SelectTable(sql);

                    if (!query2.IsEmpty)
                    {
                        descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                        faixaIni = query2.FieldByName("NRININ").AsDecimal;
                        faixaFini = query2.FieldByName("NRFIIN").AsDecimal;

                        // SomaQuantidadeGrupo supplies the quantity; the loop and list handling
                        // repeat the subgroup logic.
                        qtde = pedItem.SomaQuantidadeGrupo();

                        // The group clause has no QTAGRM condition, so in the filter it covers
                        // every product of the group.
                        itensFiltro += " (PRO.CDGRPR = '" + EscaparSql(pedItem.Produto.Grupo.Codigo) + "') OR ";

                        permitido = false;

                        query2.First();

                        do
                        {
                            if ((query2.FieldByName("NRININ").AsDecimal <= qtde) &&
                                (query2.FieldByName("NRFIIN").AsDecimal >= qtde))
                            {
                                descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                faixaFini = query2.FieldByName("NRFIIN").AsDecimal;

                                permitido = true;
                            }
                            else
                            {
                                if (!permitido &&
                                    Math.Abs(qtde - query2.FieldByName("NRININ").AsDecimal) < Math.Abs(qtde - faixaFini))
                                {
                                    descontoSelecionado = query2.FieldByName("PCDESC").AsDecimal;
                                    faixaIni = query2.FieldByName("NRININ").AsDecimal;
                                    faixaFini = query2.FieldByName("NRFIIN").AsDecimal;
                                }
                            }
                        }
                        while (query2.Next());

                        string desconto = new Ldx_Object(descontoSelecionado).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoInf = new Ldx_Object(faixaIni).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                        string faixaLoFim = new Ldx_Object(faixaFini).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;

                        if (permitido)
                        {
                            // Group lines carry only the group description, so items of one group
                            // with the same outcome collapse into a single line.
                            string desc = "\"" + pedItem.Produto.Grupo.Descricao + "\": " +
                                          "\n    " + desconto + "%";

                            if (!MGrupos.Contains(desc))
                                MGrupos.Add(desc);
                        }
                        else
                        {
                            string desc = "\"" + pedItem.Produto.Grupo.Descricao + "\": " +
                                          "\n    " + desconto + "% de " + faixaLoInf + " a " + faixaLoFim + " " +
                                          pedItem.Produto.DesUnidade;

                            if (!AGrupos.Contains(desc))
                                AGrupos.Add(desc);
                        }
                    }
                    #endregion

                } while (ldxTPedidos.Next());
            }

           // Each clause ends in ") OR ". Dropping three characters removes the final "OR " and
           // leaves a trailing space. The trim runs whenever itensFiltro is non-empty, including
           // text the caller passed in.
           if (itensFiltro.Length > 0)
              itensFiltro =  itensFiltro.Substring(0, itensFiltro.Length - 3);

            // Nothing is written when all six lists are empty.
            if ((MProdutos.Count + MSubGrupos.Count + MGrupos.Count + AProdutos.Count + ASubGrupos.Count + AGrupos.Count) > 0)
            {
                if ((MProdutos.Count + MSubGrupos.Count + MGrupos.Count) > 0)
                {
                    // Reached discounts come first, in product, subgroup, group order. Each entry
                    // is preceded by a blank line and indentation.
                    resumoMens = "Desconto permitido para: \n";

                    if (MProdutos.Count > 0)
                    {
                        resumoMens += "\n  Produto(s):\n";

                        foreach (string s in MProdutos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }

                    if (MSubGrupos.Count > 0)
                    {
                        resumoMens += "\n  Subgrupo(s):\n";

                        foreach (string s in MSubGrupos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }

                    if (MGrupos.Count > 0)
                    {
                        resumoMens += "\n  Grupo(s):\n";

                        foreach (string s in MGrupos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }
                }

                // A blank line separates the reached section from the next one, and is skipped
                // when there is no reached section.
                if (resumoMens.Length > 0)
                    resumoMens += "\n";

                // The second section lists the nearest ranges not yet reached, in the same level
                // order.
                if ((AProdutos.Count + ASubGrupos.Count + AGrupos.Count) > 0)
                {
                    resumoMens += "Continue negociando para atingir a faixa de desconto mais próxima: \n";

                    if (AProdutos.Count > 0)
                    {
                        resumoMens += "\n  Produto(s):\n";

                        foreach (string s in AProdutos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }

                    if (ASubGrupos.Count > 0)
                    {
                        resumoMens += "\n  Subgrupo(s):\n";

                        foreach (string s in ASubGrupos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }

                    if (AGrupos.Count > 0)
                    {
                        resumoMens += "\n  Grupo(s):\n";

                        foreach (string s in AGrupos)
                        {
                            resumoMens += "\n    " + s + "\n";
                        }
                    }
                }

                // The closing question is added whenever either section exists.
                resumoMens += "\nDeseja visualizar os produtos?";
            }

            return resumoMens;
        }

        /// <summary>
        /// Doubles single quotes so a value cannot end the SQL literal it is placed in.
        /// Convert.ToString turns a null object into an empty string.
        /// </summary>
        private static string EscaparSql(object valor)
        {
            return Convert.ToString(valor).Replace("'", "''");
        }

        /// <summary>
        /// Computed once from the temp directory path when the class is initialized. As a public
        /// static field, any code can reassign it.
        /// </summary>
        public static string NomeArquivoImpressao = MDN_Diretorios.DirTemp + "arqTemporarioImpressao";
    }
}
